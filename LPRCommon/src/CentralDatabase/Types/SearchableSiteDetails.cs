/*
 * Holds one site and its cameras for choosing what a search covers. With opt-in serialisation only
 * GUID, name and cameras travel in JSON, while selection state stays in memory. A site's nullable
 * Selected is derived from its cameras: true when all are ticked, false when none are, and null
 * when mixed. Assigning true or false to it pushes that value to every camera, and a site with no
 * cameras returns the last value assigned instead.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using ObvoBex.WebClient.Types;

namespace LPRCommon.CentralDatabase.Types
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SearchableSiteDetails
    {
        /// <summary>
        /// Answer for a site with no cameras; starts true and changes with each non-null assignment
        /// to Selected.
        /// </summary>
        protected bool? LastSelectedState;

        [JsonProperty(PropertyName = "guid", Required = Required.Always)]
        public string GUID { get; set; }

        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "cameras", Required = Required.Always)]
        public List<Camera> Cameras { get; set; }

        [JsonObject(MemberSerialization.OptIn)]
        public class Camera
        {
            protected bool bSelected;

            [JsonProperty(PropertyName = "name", Required = Required.Always)]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "id", Required = Required.Always)]
            public int ID { get; set; }

            /// <summary>
            /// Null written here is stored as false, so a camera is never indeterminate and this
            /// getter never yields null.
            /// </summary>
            public bool? Selected
            {
                get
                {
                    return bSelected;
                }
                set
                {
                    if (value == true)
                    {
                        bSelected = true;
                    }
                    else
                    {
                        bSelected = false;
                    }
                }
            }
            /// <summary>
            /// With no parameterless constructor, Json.NET builds cameras through this one by
            /// matching parameter names, so every camera, whether loaded or created in code, starts
            /// selected.
            /// </summary>
            public Camera(int id, string name)
            {
                this.Name = name;
                this.ID = id;
                this.Selected = true;
            }
        };

        public SearchableSiteDetails()
        {
            Guid g = Guid.Empty;

            GUID = g.ToString();
            Name = "";
            Cameras = new List<Camera>();

            this.LastSelectedState = true;
        }

        public bool? Selected
        {
            get
            {
                int iSel = 0, iUnsel = 0;

                if (Cameras.Count==0)
                {
                    return LastSelectedState;
                }

                foreach (var cam in Cameras)
                {
                    if (cam.Selected == true)
                    {
                        iSel++;
                    }
                    if (cam.Selected == false)
                    {
                        iUnsel++;
                    }
                }
                if ((iSel == 0) && (iUnsel > 0))
                {
                    return false;
                }
                if ((iSel > 0) && (iUnsel == 0))
                {
                    return true;
                }

                if ((iSel == 0) && (iUnsel == 0))
                {
                    return false;
                }

                // Reached only in the mixed case, for example two cameras ticked and one not.
                return null;
            }
            set
            {
                if (value.HasValue == true)
                {
                    foreach (var cam in Cameras)
                    {
                        cam.Selected = value;
                    }
                    LastSelectedState = value;
                }
                else
                {
                    // Null only clears a fully selected site, by re-entering this setter with
                    // false; a mixed or unselected site is left unchanged.
                    if (Selected == true)
                    {
                        Selected = false;
                    }
                }
            }
        }
    }
}
