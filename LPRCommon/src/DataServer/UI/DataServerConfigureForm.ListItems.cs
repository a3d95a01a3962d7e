/*
 * Builds the list rows and helper objects that the settings screen shows for plate filter rules,
 * cameras, GPS devices, video management bridges and upload servers. Each row keeps a reference to
 * its config object, so the screen can get back to the underlying setting from the row. The rule,
 * camera and upload rows rebuild their column text through UpdateComment, which can be called
 * again after the config changes. Rule rows are sorted by PlateFilterRuleComparer.
 */
using VALMENO.LPR;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;

using LPRCommon.Config;
using LPRCommon.DataServer;

namespace LPRCommon.DataServer.UI
{
    public partial class DataServerConfigureForm : Form
    {
        #region List view items and comparers
        protected class PlateFilterRuleListViewItem : ListViewItem
        {
            public PlateFilteringRule Rule;

            public PlateFilterRuleListViewItem(PlateFilteringRule rule) : base()
            {
                this.Rule = rule;
                UpdateComment();
            }

            /// <summary>
            /// Clears the sub-items first so that calling this again rewrites the columns instead
            /// of appending more. Columns are ordinal, description with an optional disabled tag,
            /// then status.
            /// </summary>
            public void UpdateComment()
            {
                SubItems.Clear();
                Text = Rule.Ordinal.ToString();
                String r = Rule.Description;
                if (!(Rule.Enabled))
                {
                    r += " (Disabled)";
                    this.ForeColor = Color.Red;
                }
                SubItems.Add(r);

                // Only these three statuses add a status column; any other value leaves the row
                // with just two columns.
                if (Rule.PlateStatus == PlateFilteringRule.PlateStatusEnum.valid)
                {
                    SubItems.Add("VALID");
                }

                if(Rule.PlateStatus == PlateFilteringRule.PlateStatusEnum.invalid_discard)
                {
                    SubItems.Add("INVALID/DISCARD");
                }

                if(Rule.PlateStatus == PlateFilteringRule.PlateStatusEnum.invalid_record)
                {
                    SubItems.Add("INVALID/RECORD");
                }
                
            }
        }

        protected class PlateFilterRuleComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Orders rows by Rule.Ordinal ascending, so a rule with ordinal 2 sorts above one with
            /// ordinal 5. Both arguments must be rule rows, or the casts throw
            /// InvalidCastException.
            /// </summary>
            public int Compare(Object x, Object y)
            {
                PlateFilterRuleListViewItem ix = (PlateFilterRuleListViewItem)x;
                PlateFilterRuleListViewItem iy = (PlateFilterRuleListViewItem)y;
                return ix.Rule.Ordinal.CompareTo(iy.Rule.Ordinal);
            }
        }


        protected class LPRCameraListViewItem : ListViewItem
        {
            public LPRCameraConfig Config;

            public LPRCameraListViewItem(LPRCameraConfig cnf) : base()
            {
                this.Config = cnf;
                UpdateComment();
            }

            public void UpdateComment()
            {
                SubItems.Clear();
                Text = Config.CameraName;
                if (Config.Disabled)
                {
                    Text += " (Disabled)";
                    this.ForeColor = Color.Red;
                }
                String r = Config.CameraType;
                
                // The location warning only applies when the camera gets no position from its own
                // GPS or from an assigned GPS device.
                if (!Config.UseCameraGPS && Config.GPSDeviceGuid == Guid.Empty)
                {
                    // Either coordinate being exactly zero counts as missing. For example,
                    // latitude 51.5 with longitude 0 still shows "no location".
                    if(Config.Latitude == 0 || Config.Longitude == 0)
                        r += ", no location";
                }

                // Null and empty IDs are both skipped; an ID of "7" appends ", Vault ID:7" to the
                // type text.
                if(Config.CentralDBID!=null && Config.CentralDBID.Length>0)
                {
                    r += ", Vault ID:" + Config.CentralDBID;
                }

                SubItems.Add(r);
            }
        }


        protected class GPSDeviceListViewItem : ListViewItem
        {
            public GPSDeviceConfig Config;

            /// <summary>
            /// Text is set once here and there is no refresh method, so a changed config needs a
            /// new row.
            /// </summary>
            public GPSDeviceListViewItem(GPSDeviceConfig cnf) : base()
            {
                Config = cnf;
                Text = cnf.DeviceName;
                SubItems.Add(cnf.DeviceType);
            }
        }

        protected class BVMSListViewItem : ListViewItem
        {
            public BoschPOSBridgeConfig Config;

            public BVMSListViewItem(BoschPOSBridgeConfig cnf) : base()
            {
                Config = cnf;
                Text = cnf.ServerName;
                SubItems.Add(cnf.ServerDescription);
            }
        }

        protected class SyncServerComboBoxOptions
        {
            public String Name;
            public Type DataType;
            public SyncServerComboBoxOptions(String name, Type type)
            {
                Name = name;
                DataType = type;
            }

            /// <summary>
            /// Returning Name makes a combo box show the display name rather than the class name.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        protected class DataSyncUploadViewItem : ListViewItem
        {
            public DataSync_UploadServerBase Config;

            public DataSyncUploadViewItem(DataSync_UploadServerBase cnf) : base()
            {
                this.Config = cnf;
                UpdateComment();
            }

            /// <summary>
            /// Same rebuild pattern as the other rows: clear the columns, set the name with an
            /// optional disabled tag, then add the server type column.
            /// </summary>
            public void UpdateComment()
            {
                SubItems.Clear();
                Text = Config.Name;
                if(!Config.Enabled)
                {
                    Text += " (Disabled)";
                    this.ForeColor = Color.Red;
                }

                String r = Config.ServerType;

                SubItems.Add(r);
            }
        }

        #endregion
    }
}
