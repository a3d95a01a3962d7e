/*
 * Orders ListView rows for sorting by comparing one column and, on a tie, a second. Each column's
 * Tag decides whether its cells compare as numbers or as text, and Sorting reverses the order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace LPRCommon.UI
{
    public class ListViewItemComparer : IComparer
    {
        public int PrimaryComparisonField;
        public int SecondaryComparisonField;
        public SortOrder Sorting;

        public ListViewItemComparer()
        {
            Sorting = SortOrder.Ascending;
            PrimaryComparisonField = 0;
            SecondaryComparisonField = 0;
        }

        /// <summary>
        /// Falls back to SecondaryComparisonField only when the primary column ties.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            int compareResult = InternalCompare(x, y, PrimaryComparisonField);
            if (compareResult == 0)
            {
                compareResult = InternalCompare(x, y, SecondaryComparisonField);
            }
            return compareResult;
        }

        public int InternalCompare(Object x, Object y, int field)
        {
            ListViewItem itemX = (ListViewItem)x;
            ListViewItem itemY = (ListViewItem)y;

            // A column index beyond the list's columns makes the two rows compare as equal.
            if (itemX.ListView.Columns.Count <= field)
            {
                return 0;
            }

            // Columns without a Tag are marked "Text"; only the tag "Numeric" switches to number
            // comparison.
            if(itemX.ListView.Columns[field].Tag == null)
            {
                itemX.ListView.Columns[field].Tag = "Text";
            }
            if (itemX.ListView.Columns[field].Tag.ToString() == "Numeric")
            {
                // float.Parse uses the current culture and throws on text it cannot parse. Numeric
                // order puts "9" before "10", whereas text order puts "10" first.
                float iX = float.Parse(itemX.SubItems[field].Text);
                float iY = float.Parse(itemY.SubItems[field].Text);
                if (Sorting == SortOrder.Ascending)
                {
                    return iX.CompareTo(iY);
                }
                else
                {
                    return iY.CompareTo(iX);
                }
            }
            string lX = itemX.SubItems[field].Text;
            string lY = itemY.SubItems[field].Text;
            if (Sorting == SortOrder.Ascending)
            {
                return lX.CompareTo(lY);
            }
            else
            {
                return lY.CompareTo(lX);
            }
        }
    }
}
