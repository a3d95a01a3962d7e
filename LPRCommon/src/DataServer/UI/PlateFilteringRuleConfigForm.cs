/*
 * Edits one plate filtering rule: description, regular expression, the status a matching plate gets
 * and whether the rule is enabled. The expression is checked on OK, and a sample plate can be tried
 * against it. The rule's Ordinal is left to the rule list.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LPRCommon.Config;
using LPRCommon.UI;

namespace LPRCommon.DataServer.UI
{
    /// <summary>
    /// The rule passed in is changed only in btnOK_Click, after the expression parses; until then
    /// every edit stays in the controls.
    /// </summary>
    public class PlateFilteringRuleConfigForm : Form
    {
        protected PlateFilteringRule Rule;
        protected TextBox tbDescription, tbRegularExpression, tbTestPlate;
        protected ComboBox cbPlateStatus;
        protected CheckBox cbEnabled;
        protected Label lblTestResult;

        /// <summary>
        /// The order must match the combo box items added in the constructor, because the selected
        /// index is mapped to and from this array; for example index 2 is INVALID/DISCARD.
        /// </summary>
        protected static readonly PlateFilteringRule.PlateStatusEnum[] Statuses =
        {
            PlateFilteringRule.PlateStatusEnum.valid,
            PlateFilteringRule.PlateStatusEnum.invalid_record,
            PlateFilteringRule.PlateStatusEnum.invalid_discard
        };

        public PlateFilteringRuleConfigForm(PlateFilteringRule rule)
        {
            Rule = rule;
            SimpleFormLayout.SetupDialog(this, "Plate Filtering Rule", 440, 230);
            tbDescription = SimpleFormLayout.AddTextRow(this, 0, "Description", rule.Description, false, 250);
            tbRegularExpression = SimpleFormLayout.AddTextRow(this, 1, "Regular Expression", rule.RegularExpression, false, 250);
            SimpleFormLayout.AddLabel(this, 2, "Matching plates are");
            cbPlateStatus = SimpleFormLayout.AddControl(this, new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList }, 2, SimpleFormLayout.ControlX, 250);
            cbPlateStatus.Items.AddRange(new object[] { "VALID", "INVALID/RECORD", "INVALID/DISCARD" });
            // A status missing from Statuses gives -1, so VALID is shown and would be saved on OK.
            int index = Array.IndexOf(Statuses, rule.PlateStatus);
            cbPlateStatus.SelectedIndex = index >= 0 ? index : 0;
            cbEnabled = SimpleFormLayout.AddControl(this, new CheckBox() { Text = "Enabled", Checked = rule.Enabled }, 3);
            tbTestPlate = SimpleFormLayout.AddTextRow(this, 4, "Test Plate", "", false, 120);
            SimpleFormLayout.AddButton(this, "Test", 300, SimpleFormLayout.RowY(4), 60, btnTest_Click);
            lblTestResult = SimpleFormLayout.AddLabel(this, 5, "", SimpleFormLayout.ControlX, 250);
            SimpleFormLayout.AddOkCancel(this, btnOK_Click);
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                // IsMatch finds the pattern anywhere in the plate unless it is anchored, so "12"
                // matches "AB123".
                lblTestResult.Text = Regex.IsMatch(tbTestPlate.Text, tbRegularExpression.Text) ? "Matches" : "Does not match";
            }
            catch (ArgumentException ex)
            {
                // An unparsable pattern throws ArgumentException, and its message is shown instead
                // of a result.
                lblTestResult.Text = "Invalid expression: " + ex.Message;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // The Regex is built only to parse the pattern; on failure the return comes before
                // any assignment, so the rule is unchanged and the dialog stays open.
                new Regex(tbRegularExpression.Text);
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show("The regular expression is not valid: " + ex.Message, "Plate Filtering Rule");
                return;
            }
            Rule.Description = tbDescription.Text;
            Rule.RegularExpression = tbRegularExpression.Text;
            // Math.Max turns a SelectedIndex of -1 into the first status.
            Rule.PlateStatus = Statuses[Math.Max(0, cbPlateStatus.SelectedIndex)];
            Rule.Enabled = cbEnabled.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
