/*
 * Edits the annotation labels a camera draws on its detection frames (ImageAnnotateSettings.Fields):
 * each field's name, label text (with the %lat, %lng, %spd, %hdg, %plt, ... placeholders that
 * LPRCameraClass replaces), position as fractions of the frame size, colours and font. The preview shows
 * the labels at their positions on the sample image, or on a grey frame when none is given. The settings
 * object is edited in place; callers pass a copy and keep it on OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.UI;

namespace LPRCommon.LPR.CameraLPR
{
    public class ImageAnnotationSetupForm : Form
    {
        protected ImageAnnotateSettings Settings;
        protected Image SampleImage;
        protected ListBox lbFields;
        protected TextBox tbName, tbLabel;
        protected NumericUpDown nudX, nudY;
        protected Button btnLabelColor, btnBorderColor, btnFont;
        protected PictureBox pbPreview;
        /// <summary>
        /// Set while the editors are filled from a field, so the change events those writes raise
        /// do not store half-loaded values back into the field.
        /// </summary>
        protected bool bLoading;

        public ImageAnnotationSetupForm(ImageAnnotateSettings settings, Image sampleImage)
        {
            Settings = settings;
            SampleImage = sampleImage;
            SimpleFormLayout.SetupDialog(this, "Image Annotation Setup", 720, 420);

            lbFields = new ListBox() { Location = new Point(10, 10), Size = new Size(160, 330) };
            // Changing the selection reloads the editors from the newly selected field.
            lbFields.SelectedIndexChanged += (s, e) => LoadField();
            Controls.Add(lbFields);
            SimpleFormLayout.AddButton(this, "Add", 10, 345, 75, btnAdd_Click);
            SimpleFormLayout.AddButton(this, "Remove", 95, 345, 75, btnRemove_Click);

            Panel pnl = new Panel() { Location = new Point(175, 0), Size = new Size(300, 380) };
            Controls.Add(pnl);
            tbName = SimpleFormLayout.AddTextRow(pnl, 0, "Name", "", false, 120);
            SimpleFormLayout.AddLabel(pnl, 1, "Label");
            tbLabel = SimpleFormLayout.AddControl(pnl, new TextBox() { Multiline = true, Height = 75 }, 1, SimpleFormLayout.ControlX, 120);
            SimpleFormLayout.AddLabel(pnl, 4, "Position X (0-1)");
            // Maximum 1, together with the default minimum of 0, keeps the position a fraction of
            // the frame size.
            nudX = SimpleFormLayout.AddControl(pnl, new NumericUpDown() { DecimalPlaces = 3, Increment = 0.01m, Maximum = 1 }, 4, SimpleFormLayout.ControlX, 80);
            SimpleFormLayout.AddLabel(pnl, 5, "Position Y (0-1)");
            nudY = SimpleFormLayout.AddControl(pnl, new NumericUpDown() { DecimalPlaces = 3, Increment = 0.01m, Maximum = 1 }, 5, SimpleFormLayout.ControlX, 80);
            btnLabelColor = SimpleFormLayout.AddButton(pnl, "Label Colour...", 10, SimpleFormLayout.RowY(6), 120, btnLabelColor_Click);
            btnBorderColor = SimpleFormLayout.AddButton(pnl, "Border Colour...", 140, SimpleFormLayout.RowY(6), 120, btnBorderColor_Click);
            btnFont = SimpleFormLayout.AddButton(pnl, "Font...", 10, SimpleFormLayout.RowY(7), 120, btnFont_Click);
            // Every edit is written straight into the selected field and the preview is redrawn,
            // so there is no separate apply step.
            tbName.TextChanged += (s, e) => SaveField();
            tbLabel.TextChanged += (s, e) => SaveField();
            nudX.ValueChanged += (s, e) => SaveField();
            nudY.ValueChanged += (s, e) => SaveField();

            pbPreview = new PictureBox() { Location = new Point(480, 10), Size = new Size(230, 160), BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Zoom };
            Controls.Add(pbPreview);

            // OK only sets the dialog result; every edit has already been applied to Settings.
            SimpleFormLayout.AddOkCancel(this, (s, e) => DialogResult = DialogResult.OK);
            PopulateFields(0);
        }

        /// <summary>
        /// The list index and the Fields index line up because PopulateFields adds the names in
        /// Fields order; the result is null when nothing is selected.
        /// </summary>
        protected ImageAnnotationField CurrentField
        {
            get { return lbFields.SelectedIndex >= 0 ? Settings.Fields[lbFields.SelectedIndex] : null; }
        }

        protected void PopulateFields(int select)
        {
            lbFields.Items.Clear();
            foreach (ImageAnnotationField f in Settings.Fields)
            {
                lbFields.Items.Add(f.Name);
            }
            if (lbFields.Items.Count > 0)
            {
                // The requested index is clamped to the list: removing the last of three fields
                // calls PopulateFields(2), which becomes Min(2, 1) = 1, the new last field.
                lbFields.SelectedIndex = Math.Max(0, Math.Min(select, lbFields.Items.Count - 1));
            }
            // Called even for an empty list, so the editors are cleared and disabled once the last
            // field is removed.
            LoadField();
        }

        protected void LoadField()
        {
            ImageAnnotationField f = CurrentField;
            bLoading = true;
            tbName.Text = f != null ? f.Name : "";
            tbLabel.Text = f != null ? f.Label : "";
            // Clamped because NumericUpDown throws when Value is set outside 0 to 1; a stored 1.2
            // shows as 1 and is saved back as 1 on the next edit.
            nudX.Value = f != null ? (decimal)Math.Max(0, Math.Min(1, f.PositionX)) : 0;
            nudY.Value = f != null ? (decimal)Math.Max(0, Math.Min(1, f.PositionY)) : 0;
            bLoading = false;
            // The editors and the colour and font buttons are usable only while a field is
            // selected, which is what lets their click handlers use CurrentField without a null
            // check.
            tbName.Enabled = tbLabel.Enabled = nudX.Enabled = nudY.Enabled = btnLabelColor.Enabled = btnBorderColor.Enabled = btnFont.Enabled = (f != null);
            UpdatePreview();
        }

        protected void SaveField()
        {
            ImageAnnotationField f = CurrentField;
            if (bLoading || f == null)
            {
                return;
            }
            f.Name = tbName.Text;
            f.Label = tbLabel.Text;
            f.PositionX = (float)nudX.Value;
            f.PositionY = (float)nudY.Value;
            // The list entry is rewritten only when the name differs, keeping the list text in
            // step with Fields.
            if ((string)lbFields.Items[lbFields.SelectedIndex] != f.Name)
            {
                bLoading = true;
                lbFields.Items[lbFields.SelectedIndex] = f.Name;
                bLoading = false;
            }
            UpdatePreview();
        }

        /// <summary>
        /// Draws each label centred on its position, as LPRCameraClass.NewResult does, scaled to the preview.
        /// </summary>
        protected void UpdatePreview()
        {
            // The preview is drawn on a fixed 640 by 480 canvas that the Zoom picture box scales
            // down; a field at 0.5, 0.25 is centred at 320, 120.
            Bitmap bmp = new Bitmap(640, 480);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                if (SampleImage != null)
                {
                    g.DrawImage(SampleImage, 0, 0, bmp.Width, bmp.Height);
                }
                else
                {
                    g.Clear(Color.DimGray);
                }
                StringFormat sf = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                foreach (ImageAnnotationField f in Settings.Fields)
                {
                    using (Font font = f.GetFont())
                    using (Brush brush = new SolidBrush(f.LabelColor))
                    {
                        // A null label draws nothing; the font and brush are disposed after each
                        // field.
                        g.DrawString(f.Label ?? "", font, brush, f.PositionX * bmp.Width, f.PositionY * bmp.Height, sf);
                    }
                }
            }
            // A new bitmap is made on every edit, so the old preview is disposed once the new one
            // is shown.
            Image old = pbPreview.Image;
            pbPreview.Image = bmp;
            if (old != null)
            {
                old.Dispose();
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            ImageAnnotationField f = new ImageAnnotationField();
            // Names count from the list size: with two fields the new one is "Annotate 3", and it
            // is then selected as the last entry.
            f.Name = "Annotate " + (Settings.Fields.Count + 1).ToString();
            Settings.Fields.Add(f);
            PopulateFields(Settings.Fields.Count - 1);
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            int i = lbFields.SelectedIndex;
            if (i >= 0)
            {
                Settings.Fields.RemoveAt(i);
                // Passing the removed index selects the field that moved into its place, or the
                // new last one.
                PopulateFields(i);
            }
        }

        private void btnLabelColor_Click(object sender, EventArgs e)
        {
            // The colour is written and previewed only when the colour dialog returns OK.
            ColorDialog dlg = new ColorDialog() { Color = CurrentField.LabelColor };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                CurrentField.LabelColor = dlg.Color;
                UpdatePreview();
            }
        }

        private void btnBorderColor_Click(object sender, EventArgs e)
        {
            ColorDialog dlg = new ColorDialog() { Color = CurrentField.BorderColor };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                CurrentField.BorderColor = dlg.Color;
                UpdatePreview();
            }
        }

        private void btnFont_Click(object sender, EventArgs e)
        {
            // The dialog starts with the field's current font; SetFont stores the one chosen.
            FontDialog dlg = new FontDialog() { Font = CurrentField.GetFont() };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                CurrentField.SetFont(dlg.Font);
                UpdatePreview();
            }
        }
    }
}
