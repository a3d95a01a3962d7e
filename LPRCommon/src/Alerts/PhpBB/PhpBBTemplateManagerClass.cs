/*
 * Keeps the caller's list of forum message templates and makes sure three default templates exist,
 * each identified by a fixed static GUID. Templates hold {FIELD} placeholders in Subject and Body,
 * which the notification processor fills in. Lookups scan the list and return the first entry
 * whose GUID matches. Adding, updating and removing raise ForumTemplateListUpdate so listeners can
 * refresh, but adding the defaults does not.
 */
using LPRCommon.Config;
using System;
using System.Collections.Generic;

namespace LPRCommon.Alerts.PhpBB
{
    public class PhpBBTemplateManagerClass : BaseNotificationClass
    {
        public delegate void ForumTemplateManagerUpdateEventHandler();
        /// <summary>
        /// Raised after every successful change made by RemoveTemplate or UpdateAddTemplate; has no
        /// arguments, so listeners must re-read the templates themselves.
        /// </summary>
        public event ForumTemplateManagerUpdateEventHandler ForumTemplateListUpdate;


        public static Guid ShortTemplateGuid = new Guid("00000000-0000-0000-0000-100000000000");
        public static Guid DetailTemplateCriminalGuid = new Guid("00000000-0000-0000-0000-200000000000");
        public static Guid DetailTemplateNonCriminalGuid = new Guid("00000000-0000-0000-0000-300000000000");

        /// <summary>
        /// The same list object the constructor received, so defaults and edits added here also
        /// appear in the caller's list.
        /// </summary>
        private List<PhpBBTemplateClass> TemplateList;


        public PhpBBTemplateManagerClass(List<PhpBBTemplateClass> list)
        {
            this.TemplateList = list;
            // Defaults are added at construction, which lets the processor fall back to
            // DetailTemplateCriminalGuid.
            this.CheckDefaultTemplates();
        }

        /// <summary>
        /// Each default is added only when its GUID is absent, so repeated calls add no duplicates,
        /// and an edited template saved under a default GUID is kept as it is.
        /// </summary>
        public void CheckDefaultTemplates()
        {
            if (this.GetTemplate(ShortTemplateGuid) == null)
            {
                PhpBBTemplateClass template = new PhpBBTemplateClass();
                template.Subject = "{VOI_LEVEL} {NUMBERPLATE} {CAMERANAME}";
                template.Body = @"
Licence plate detected:
Level:{VOI_LEVEL}
Date:{DETECTIONDATE}
Plate:{NUMBERPLATE}
Vehicle: {VOI_MAKE} {VOI_MODEL} {VOI_COLOUR}
Camera:{CAMERANAME}
Notes:{VOI_NOTES} 

{FRAME}
";
                template.GUID = ShortTemplateGuid;
                template.Name = "Short Default Template";
                this.TemplateList.Add(template);
            }
            if (this.GetTemplate(DetailTemplateCriminalGuid) == null)
            {
                var template = new PhpBBTemplateClass();
                template.Subject = "{NUMBERPLATE} {VOI_LEVEL}  {DATASERVERNAME}/{CAMERANAME}";
                template.Body = @"
[b][u]License plate detected: [/u][/b]
Plate:{NUMBERPLATE}
Date:{DETECTIONDATE} 
Server: {DATASERVERNAME}
Camera Name: {CAMERANAME}

Level: {VOI_LEVEL}
Vehicle: {VOI_MAKE} {VOI_MODEL} {VOI_COLOUR}
Plate Status: {VOI_PLATESTATUS}
Crime Type: {VOI_CRIMETYPE}
Vehicle Features: [quote]{VOI_FEATURES}[/quote]
Notes:[quote]{VOI_NOTES}[/quote] 

Frame:{FRAME_HALF}
Previous:{FRAMEPREVIOUS_QUARTER}
Next:{FRAMENEXT_QUARTER}

This message brought to you by [url]http://www.alertvendor.example/[/url]";
                template.GUID = DetailTemplateCriminalGuid;
                template.Name = "Detailed message for VOI - Criminal";

                this.TemplateList.Add(template);
            }
            if (this.GetTemplate(DetailTemplateNonCriminalGuid) == null)
            {
                var template = new PhpBBTemplateClass();
                template.Subject = "{NUMBERPLATE} {VOI_LEVEL}  {DATASERVERNAME}/{CAMERANAME}";
                template.Body = @"
[b][u]Vehicle Detected: [/u][/b]
Plate:{NUMBERPLATE}
Date:{DETECTIONDATE}
Server: {DATASERVERNAME}
Camera Name: {CAMERANAME}
Level: {VOI_LEVEL}
Vehicle: {VOI_MAKE} {VOI_MODEL} {VOI_COLOUR}
Notes:[quote]{VOI_NOTES}[/quote] 

{FRAME_HALF}

{FRAMEPREVIOUS_QUARTER}{FRAMENEXT_QUARTER}

This message brought to you by [url]http://www.alertvendor.example/[/url]";
                template.GUID = DetailTemplateNonCriminalGuid;
                template.Name = "Detailed message for VOI - Non-Criminal";

                this.TemplateList.Add(template);
            }
        }

        /// <summary>
        /// Returns null when no entry has the GUID; if two entries share a GUID, the earlier one
        /// wins.
        /// </summary>
        public PhpBBTemplateClass GetTemplate(Guid guid)
        {
            foreach (var itm in this.TemplateList)
            {
                if (itm.GUID == guid) return itm;
            }

            return null;
        }
        public void RemoveTemplate(PhpBBTemplateClass template)
        {
            foreach (var itm in this.TemplateList)
            {
                // Entries match by GUID, not by reference; the break is needed because removing
                // inside foreach would make the next enumerator step throw.
                if (itm.GUID == template.GUID)
                {
                    this.TemplateList.Remove(itm);
                    this.ForumTemplateListUpdate?.Invoke();
                    break;
                }
            }
        }
        /// <summary>
        /// A new GUID appends the passed object itself. A known GUID keeps the existing entry and
        /// copies into it with CopyFrom, so references already handed out by GetTemplate see the
        /// change.
        /// </summary>
        public void UpdateAddTemplate(PhpBBTemplateClass template)
        {
            var itm = GetTemplate(template.GUID);
            if (itm == null)
            {
                this.TemplateList.Add(template);
                this.ForumTemplateListUpdate?.Invoke();
            }
            else
            {
                itm.CopyFrom(template);
                this.ForumTemplateListUpdate?.Invoke();
            }
        }

    }
}
