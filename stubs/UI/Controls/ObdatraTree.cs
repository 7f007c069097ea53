// Stand-in for the platform's tree control (Torrimex.Obdatra.Common.UI.ObdatraTree) and its node expanded /
// node clicked event types: a list of branches (title rows) that expand to show their leaves (image rows),
// where leaves are selected by clicking, shown one page of equal-height rows at a time from a top row.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Navigation;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// Raised when a branch of the tree is expanded or collapsed.
    /// </summary>
    public delegate void NodeExpanded(object sender, NodeExpandedEventArgs e);

    /// <summary>
    /// Raised when a leaf of the tree is clicked and its selection changes.
    /// </summary>
    public delegate void NodeClicked(object sender, NodeClickedEventArgs e);

    /// <summary>
    /// Arguments of NodeExpanded.
    /// </summary>
    public class NodeExpandedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of NodeClicked.
    /// </summary>
    public class NodeClickedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A tree of branches, each with leaves. Clicking a branch expands or collapses it and raises
    /// TreeNodeExpanded; clicking a leaf of a Selectable tree toggles its selection and raises
    /// TreeNodeSelected. Rows (branches and the leaves of expanded branches) are BranchSize high; the tree
    /// shows those that fit from its top row, which the scroll methods move.
    /// </summary>
    public class ObdatraTree : Control
    {
        #region Fields

        private const string BranchFontName = "TreeBranchFont";
        private const string LeafFontName = "TreeLeafFont";

        private readonly Control _owner;
        private readonly List<NavTreeBranch> _branches = new List<NavTreeBranch>();
        private Size _branchSize = new Size(300, 50);
        private int _topRowIndex;
        private bool _selectable;
        private NavTheme _currentTheme;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the tree for the pane that owns it; rows take the owner's font until a theme is set.
        /// </summary>
        public ObdatraTree(Control owner)
        {
            _owner = owner;
        }

        #endregion

        #region Events

        public event NodeExpanded TreeNodeExpanded;

        public event NodeClicked TreeNodeSelected;

        #endregion

        #region Properties

        /// <summary>
        /// True: clicking a leaf selects or deselects it.
        /// </summary>
        public bool Selectable
        {
            get { return _selectable; }
            set { _selectable = value; }
        }

        public NavTheme CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                _currentTheme = value;
                foreach (NavTreeBranch branch in _branches)
                {
                    branch.Font = BranchFont;
                    foreach (NavImageLabel leaf in branch.Leaves)
                    {
                        leaf.LabelFont = LeafFont;
                    }
                }
            }
        }

        /// <summary>
        /// Size of one row (branch or leaf).
        /// </summary>
        public Size BranchSize
        {
            get { return _branchSize; }
            set
            {
                _branchSize = value;
                LayoutRows();
            }
        }

        /// <summary>
        /// Number of whole rows that fit in the tree (at least one).
        /// </summary>
        public int RowsInPage
        {
            get { return Math.Max(1, Height / _branchSize.Height); }
        }

        /// <summary>
        /// Index of the row shown at the top.
        /// </summary>
        public int TopRowIndex
        {
            get { return _topRowIndex; }
        }

        /// <summary>
        /// True when the shown rows do not all fit in the tree.
        /// </summary>
        public bool TreeCanScroll
        {
            get { return CountItemsVisible() > RowsInPage; }
        }

        private Font BranchFont
        {
            get { return _currentTheme != null ? _currentTheme.GetFont(BranchFontName) : _owner.Font; }
        }

        private Font LeafFont
        {
            get { return _currentTheme != null ? _currentTheme.GetFont(LeafFontName) : _owner.Font; }
        }

        #endregion

        #region Methods: content

        /// <summary>
        /// Removes every branch and leaf.
        /// </summary>
        public void ClearAll()
        {
            foreach (NavTreeBranch branch in _branches)
            {
                foreach (NavImageLabel leaf in branch.Leaves)
                {
                    leaf.Dispose();
                }
                branch.Dispose();
            }
            _branches.Clear();
            _topRowIndex = 0;
        }

        /// <summary>
        /// Adds a collapsed branch at the end.
        /// </summary>
        public void AddBranch(string code, string title)
        {
            NavTreeBranch branch = new NavTreeBranch();
            branch.Code = code;
            branch.Title = title;
            branch.Font = BranchFont;
            branch.Visible = false;
            branch.Click += Branch_Click;
            _branches.Add(branch);
        }

        /// <summary>
        /// Adds a leaf at the end of a branch, showing the image file (when it exists) in the left
        /// imageWidth fraction of the row.
        /// </summary>
        public void AddLeafToBranch(int branchIndex, string code, string text, float imageWidth, string imageFilePath)
        {
            NavImageLabel leaf = new NavImageLabel();
            leaf.Code = code;
            leaf.Text = text;
            leaf.LabelFont = LeafFont;
            leaf.ImageWidth = imageWidth;
            if (File.Exists(imageFilePath))
            {
                using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(imageFilePath)))
                {
                    leaf.LabelImage = new Bitmap(stream);
                }
            }
            leaf.Visible = false;
            leaf.Click += Leaf_Click;
            _branches[branchIndex].Leaves.Add(leaf);
        }

        /// <summary>
        /// Puts the branches and leaves added into the tree and lays them out.
        /// </summary>
        public void SetControlsForTree()
        {
            SuspendLayout();
            Controls.Clear();
            foreach (NavTreeBranch branch in _branches)
            {
                Controls.Add(branch);
                foreach (NavImageLabel leaf in branch.Leaves)
                {
                    Controls.Add(leaf);
                }
            }
            ResumeLayout(false);
            LayoutRows();
        }

        #endregion

        #region Methods: selection

        /// <summary>
        /// The codes of the selected leaves, in tree order.
        /// </summary>
        public string[] GetSelectedItems()
        {
            List<string> codes = new List<string>();
            foreach (NavTreeBranch branch in _branches)
            {
                foreach (NavImageLabel leaf in branch.Leaves)
                {
                    if (leaf.Selected)
                    {
                        codes.Add(leaf.Code);
                    }
                }
            }
            return codes.ToArray();
        }

        /// <summary>
        /// Deselects every leaf.
        /// </summary>
        public void DeselectAllItems()
        {
            foreach (NavTreeBranch branch in _branches)
            {
                foreach (NavImageLabel leaf in branch.Leaves)
                {
                    leaf.Selected = false;
                }
            }
        }

        #endregion

        #region Methods: scrolling

        /// <summary>
        /// Number of rows shown: the branches and the leaves of the expanded branches.
        /// </summary>
        public int CountItemsVisible()
        {
            return VisibleRows().Count;
        }

        /// <summary>
        /// Makes the row the top row, as far as the rows below it allow.
        /// </summary>
        public void ScrollToIndex(int rowIndex)
        {
            int maxTop = Math.Max(0, CountItemsVisible() - RowsInPage);
            _topRowIndex = Math.Max(0, Math.Min(rowIndex, maxTop));
            LayoutRows();
        }

        public void ScrollTop()
        {
            ScrollToIndex(0);
        }

        public void ScrollBottom()
        {
            ScrollToIndex(CountItemsVisible());
        }

        public void ScrollUpPage()
        {
            ScrollToIndex(_topRowIndex - RowsInPage);
        }

        public void ScrollDownPage()
        {
            ScrollToIndex(_topRowIndex + RowsInPage);
        }

        public void ScrollUpRow()
        {
            ScrollToIndex(_topRowIndex - 1);
        }

        public void ScrollDownRow()
        {
            ScrollToIndex(_topRowIndex + 1);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The rows in order: each branch followed, when expanded, by its leaves.
        /// </summary>
        private List<Control> VisibleRows()
        {
            List<Control> rows = new List<Control>();
            foreach (NavTreeBranch branch in _branches)
            {
                rows.Add(branch);
                if (branch.Expanded)
                {
                    rows.AddRange(branch.Leaves);
                }
            }
            return rows;
        }

        /// <summary>
        /// Shows the rows that fit from the top row and hides the others.
        /// </summary>
        private void LayoutRows()
        {
            List<Control> rows = VisibleRows();
            int rowsInPage = RowsInPage;
            foreach (NavTreeBranch branch in _branches)
            {
                branch.Visible = false;
                foreach (NavImageLabel leaf in branch.Leaves)
                {
                    leaf.Visible = false;
                }
            }
            for (int i = _topRowIndex; i < rows.Count && i < _topRowIndex + rowsInPage; i++)
            {
                rows[i].Bounds = new Rectangle(0, (i - _topRowIndex) * _branchSize.Height, _branchSize.Width, _branchSize.Height);
                rows[i].Visible = true;
            }
        }

        private void Branch_Click(object sender, EventArgs e)
        {
            NavTreeBranch branch = (NavTreeBranch)sender;
            branch.Expanded = !branch.Expanded;
            // Keeps the top row within the rows left after a collapse.
            ScrollToIndex(_topRowIndex);
            NodeExpanded handler = TreeNodeExpanded;
            if (handler != null)
            {
                handler(this, new NodeExpandedEventArgs());
            }
        }

        private void Leaf_Click(object sender, EventArgs e)
        {
            if (!_selectable)
            {
                return;
            }
            NavImageLabel leaf = (NavImageLabel)sender;
            leaf.Selected = !leaf.Selected;
            NodeClicked handler = TreeNodeSelected;
            if (handler != null)
            {
                handler(this, new NodeClickedEventArgs());
            }
        }

        #endregion

        #region Overrides

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ScrollToIndex(_topRowIndex);
        }

        #endregion
    }
}
