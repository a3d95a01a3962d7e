/*
 * Lets the user check several options and returns them as one comma-separated string of keys. The
 * caller fills the list with SetAvailableOptions, then preselects with SetSelectedOptions, since
 * replacing the items drops their checks, and shows the form as a dialog. OK checks the selection
 * count against the limits and builds SelectedOptions, using the caller's none or all result
 * string instead of a key list when one is set. DialogResult stays Cancel unless OK succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LPRCommon.UI
{
    public partial class MultipleSelectForm : Form
    {
        /// <summary>
        /// Result of the last SetSelectedOptions or successful OK; empty when nothing is checked
        /// and no none result is set.
        /// </summary>
        public string SelectedOptions;
        /// <summary>
        /// Strings standing for every option or for none; null turns off that shorthand both when
        /// reading and when building results.
        /// </summary>
        private string _AllSelectedResult;
        private string _NoneSelectedResult;
        private int _MinSelectionCount;
        private int _MaxSelectionCount;

        public string Description
        {
            get
            {
                return lblDescription.Text;
            }
            set
            {
                lblDescription.Text = value;
            }
        }

        public string Title
        {
            get
            {
                return Text;
            }
            set
            {
                Text = value;
            }
        }

        public string NoneSelecteResult
        {
            get
            {
                return _NoneSelectedResult;
            }
            set
            {
                _NoneSelectedResult = value;
            }
        }

        public string AllSelectedResult
        {
            get
            {
                return _AllSelectedResult;
            }
            set
            {
                _AllSelectedResult = value;
            }
        }

        public int MinSelectionCount
        {
            get
            {
                return _MinSelectionCount;
            }
            set
            {
                _MinSelectionCount = value;
            }
        }

        public int MaxSelectionCount
        {
            get
            {
                return _MaxSelectionCount;
            }
            set
            {
                _MaxSelectionCount = value;
            }
        }

        public MultipleSelectForm()
        {
            _NoneSelectedResult = null;
            _AllSelectedResult = null;
            _MaxSelectionCount = int.MaxValue;
            // -1 and int.MaxValue leave the count unlimited, since a checked count can never be
            // below 0.
            _MinSelectionCount = -1;
            InitializeComponent();
            // Closing the window any way other than through OK therefore reports Cancel.
            DialogResult = DialogResult.Cancel;
        }

        private void Clear()
        {
            foreach (int i in checkedListBoxOptions.CheckedIndices)
            {
                checkedListBoxOptions.SetItemChecked(i, false);
            }
            SelectedOptions = "";
        }

        /// <summary>
        /// Restores checks from a result string: with keys A, B and C, "A,C" checks A and C. Keys
        /// are matched exactly after splitting on commas with no trimming, so "A, C" does not check
        /// C. The all result is tested before the none result.
        /// </summary>
        public void SetSelectedOptions(string options)
        {
            Clear();
            if (options == null)
            {
                return;
            }
            if (options == _AllSelectedResult)
            {
                for (int i = 0; i < checkedListBoxOptions.Items.Count; i++)
                {
                    checkedListBoxOptions.SetItemChecked(i, true);
                }
            }
            else if (options == _NoneSelectedResult)
            {
            }
            else
            {
                string[] splitResult = options.Split(',');
                for (int i = 0; i < checkedListBoxOptions.Items.Count; i++)
                {
                    CheckedListItem item = (CheckedListItem)checkedListBoxOptions.Items[i];
                    checkedListBoxOptions.SetItemChecked(i, splitResult.Contains(item.Key));
                }
            }
            SelectedOptions = options;
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            foreach (int i in checkedListBoxOptions.CheckedIndices)
            {
                checkedListBoxOptions.SetItemChecked(i, false);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The upper limit is checked before the lower one, and a failed check keeps the dialog
            // open.
            if (checkedListBoxOptions.CheckedIndices.Count > _MaxSelectionCount)
            {
                MessageBox.Show("No more than " + _MaxSelectionCount + " options can be selected.", "Error", MessageBoxButtons.OK);
                return;
            }
            if (checkedListBoxOptions.CheckedIndices.Count < _MinSelectionCount)
            {
                MessageBox.Show("At least " + _MinSelectionCount + " options have to be selected.", "Error", MessageBoxButtons.OK);
                return;
            }
            SelectedOptions = "";
            // With nothing checked, the none result wins, even over the all result when the list
            // is empty.
            if (checkedListBoxOptions.CheckedIndices.Count == 0  && _NoneSelectedResult != null)
            {
                SelectedOptions = _NoneSelectedResult;
            }
            else if(checkedListBoxOptions.CheckedIndices.Count == checkedListBoxOptions.Items.Count && _AllSelectedResult != null)
            {
                SelectedOptions = _AllSelectedResult;
            }
            else
            {
                // Keys are joined in list order, e.g. B and C checked among A, B and C gives
                // "B,C".
                foreach (int i in checkedListBoxOptions.CheckedIndices)
                {
                    if (checkedListBoxOptions.GetItemChecked(i))
                    {
                        if (SelectedOptions.Length > 0)
                        {
                            SelectedOptions += ",";
                        }
                        string key = ((CheckedListItem)checkedListBoxOptions.Items[i]).Key;
                        SelectedOptions += key;
                    }
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Nested enum; inside this class SortOrder means this type, not the Windows Forms one.
        /// </summary>
        public enum SortOrder
        {
            none,
            key,
            value,
            // Other spellings the callers use for the same orders (ascending display text for
            // ASC and Sorted_Text).
            None = none,
            NONE = none,
            ASC = value,
            Sorted_Text = value
        }

        /// <summary>
        /// Replaces all items, which also drops their checks. The items are sorted by key or by
        /// display value with the default string comparison, or kept in the order given.
        /// </summary>
        public void SetAvailableOptions(List<KeyValuePair<string, string>> availableOptions, SortOrder order = SortOrder.none)
        {
            checkedListBoxOptions.Items.Clear();
            if (order == SortOrder.key)
            {
                availableOptions = availableOptions.OrderBy(o => o.Key).ToList();
            }
            else if (order == SortOrder.value)
            {
                availableOptions = availableOptions.OrderBy(o => o.Value).ToList(); ;
            }
            foreach (KeyValuePair<string, string> option in availableOptions)
            {
                checkedListBoxOptions.Items.Add(new CheckedListItem(option.Key, option.Value));
            }
        }
        
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBoxOptions.Items.Count; i++)
            {
                checkedListBoxOptions.SetItemChecked(i, true);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// List entry whose ToString gives the Value that the CheckedListBox shows, while Key is
        /// what goes into result strings.
        /// </summary>
        protected class CheckedListItem
        {
            public string Key;
            public string Value;

            public CheckedListItem(string key, string value)
            {
                Key = key;
                Value = value;
            }

            public override string ToString()
            {
                return Value;
            }
        }
    }
}
