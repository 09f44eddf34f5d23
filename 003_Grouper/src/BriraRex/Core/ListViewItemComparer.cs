namespace BriraRex.Core
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	/// <summary>
	/// Implements the manual sorting of items by columns.
	/// </summary>
	internal class ListViewItemComparer : IComparer 
	{
		#region private member variables
		int _col;
        SortOrder _sortOrder = SortOrder.Ascending;
        SortMethod _sortMethod = SortMethod.Alphanumeric;
		#endregion

		#region public properties
        public int Column
        {
            get { return _col; }
        }

        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public SortMethod SortMethod
        {
            get { return _sortMethod; }
            set { _sortMethod = value; }
        }
		#endregion

		#region constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewItemComparer"/> class.
		/// </summary>
		public ListViewItemComparer()
		{
			_col=0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewItemComparer"/> class.
		/// </summary>
		/// <param name="column">The column number to perform the sort on.</param>
		public ListViewItemComparer(int column)
		{
			_col=column;
		}
		#endregion

        #region IComparer Members

        /// <summary>
        ///  Compares two values and returns a value indicating whether one is
        ///  less than, equal to, or greater than the other. 
        /// </summary>
        /// <param name="x">First value to compare</param>
        /// <param name="y">Second value to compare</param>
        /// <returns>Less than zero: x is less than y
        /// Zero: x equals y
        /// Greater than zero: x is greater than y</returns>
        public int Compare(object x, object y) 
		{
            // An out-of-range column falls back to column 0 and stays so for later comparisons;
            // only x's sub-item count is checked.
            if (_col >= ((ListViewItem)x).SubItems.Count)
                _col = 0;

            switch (this.SortMethod)
            {
                case SortMethod.Alphanumeric:
                // Duration text is compared as plain strings, so values order by characters, not
                // by length of time.
                case SortMethod.Duration:
                    // Compare the two items
                    if (this.SortOrder == SortOrder.Ascending)
                    {
                        return string.Compare(((ListViewItem)x).SubItems[_col].Text, ((ListViewItem)y).SubItems[_col].Text);
                    }
                    else
                    {
                        return string.Compare(((ListViewItem)y).SubItems[_col].Text, ((ListViewItem)x).SubItems[_col].Text);
                    }
                case SortMethod.Numeric:
                    {
                        // Throws FormatException if a cell is not an integer.
                        int a = Int32.Parse(((ListViewItem)x).SubItems[_col].Text);
                        int b = Int32.Parse(((ListViewItem)y).SubItems[_col].Text);

                        // Compare the two items
                        if (this.SortOrder == SortOrder.Ascending)
                        {
                            // Subtraction gives the sign; operands of opposite sign near the int
                            // limits can overflow and flip it.
                            return a - b;
                        }
                        else
                        {
                            return b - a;
                        }
                    }

            }

            // Reached only for sort methods with no case above, which then treat all items as
            // equal.
            return 0;

        }

        #endregion
    }
}
