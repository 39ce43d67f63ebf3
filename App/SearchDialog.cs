/*
 * Stands in for the missing search dialog of the main window. It is the ISearch that walks the
 * document: every section, and through IDocumentItem.SearchFor every item below it. An item
 * whose Name or Text property contains the search text (ignoring case) is listed; a double click
 * on a result selects the item and closes the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

using Common.Framework.Document;

namespace App
{
    /// <summary>
    /// Implements ISearch by checking each item itself and then passing itself to the item's
    /// SearchFor, so the walk continues below that item.
    /// </summary>
    public class SearchDialog : Form, ISearch
    {
        /// <summary>
        /// Stays null until Document is set; a search then lists nothing.
        /// </summary>
        private Common.Framework.Document.Document mDocument;
        /// <summary>
        /// The trimmed text of the current search; SearchText hands it to items during the walk.
        /// </summary>
        private string mSearchText = string.Empty;
        /// <summary>
        /// Items already visited in the current search; it is cleared at every start and makes an
        /// item that is reached twice, or through a cycle, stop the recursion.
        /// </summary>
        private HashSet<IDocumentItem> mSearchedItems = new HashSet<IDocumentItem>();
        /// <summary>
        /// Every result added in this search; its count feeds the status line.
        /// </summary>
        private List<SearchResult> mResults = new List<SearchResult>();

        private Label lblSearch;
        private TextBox edlSearch;
        private Button btnSearch;
        private ListView lvwResults;
        private ColumnHeader colName;
        private ColumnHeader colType;
        private ColumnHeader colLocation;
        private Label lblStatus;
        private Button btnClose;

        public SearchDialog()
        {
            InitializeComponent();
            // Only the Close caption comes from resources; the other captions are fixed in
            // InitializeComponent.
            btnClose.Text = Properties.Resources.strBtnClose;
        }

        #region Properties

        /// <summary>
        /// The document searched through
        /// </summary>
        public Common.Framework.Document.Document Document
        {
            get { return mDocument; }
            set { mDocument = value; }
        }

        #endregion

        #region Searching

        /// <summary>
        /// Searches the document for the text and lists what was found
        /// </summary>
        public void SearchFor(string searchText)
        {
            // Null becomes empty, so StartSearch lists nothing and shows "0 found".
            edlSearch.Text = searchText ?? string.Empty;
            StartSearch();
        }

        private void StartSearch()
        {
            // Trimmed before matching, so "  abc " searches for "abc" and text of only spaces
            // finds nothing.
            mSearchText = edlSearch.Text.Trim();
            mResults.Clear();
            mSearchedItems.Clear();
            lvwResults.Items.Clear();

            if (mDocument != null && mSearchText.Length > 0)
            {
                Cursor = Cursors.WaitCursor;
                // BeginUpdate holds off repainting until EndUpdate, which sits in finally so that
                // the list and the cursor are restored even if the walk throws.
                lvwResults.BeginUpdate();
                try
                {
                    foreach (IDocumentSection section in mDocument.Sections.ToArray())
                        SearchFor(section);
                }
                finally
                {
                    lvwResults.EndUpdate();
                    Cursor = Cursors.Default;
                }
            }
            // mResults and the list rows grow together in Add, so this count equals the rows
            // shown.
            lblStatus.Text = string.Format("{0} found", mResults.Count);
        }

        private bool Matches(string text)
        {
            // Culture-aware substring test that ignores case; null or empty text never matches.
            return !string.IsNullOrEmpty(text) &&
                CultureInfo.CurrentCulture.CompareInfo.IndexOf(text, mSearchText, CompareOptions.IgnoreCase) >= 0;
        }

        /// <summary>
        /// The value of a string property of that name, or null
        /// </summary>
        private static string GetText(object item, string propertyName)
        {
            // Found by reflection, so any type with a public, readable, non-indexed string
            // property of that name counts; a property of another type gives null.
            foreach (PropertyInfo property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.Name == propertyName && property.PropertyType == typeof(string) &&
                    property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    try
                    {
                        return property.GetValue(item, null) as string;
                    }
                    catch (TargetInvocationException)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        private static string GetItemName(IDocumentItem item)
        {
            // Falls back to the type name, so no step of a location is ever null.
            return GetText(item, "Name") ?? GetText(item, "Text") ?? item.GetType().Name;
        }

        private static string GetLocation(IDocumentItem item)
        {
            List<string> names = new List<string>();
            // Inserting at the front puts the outermost parent first: for an item in Group under
            // Root the location reads "Root / Group", without the item itself.
            for (IDocumentItem parent = item.Parent; parent != null; parent = parent.Parent)
                names.Insert(0, GetItemName(parent));
            return string.Join(" / ", names.ToArray());
        }

        #endregion

        #region ISearch Members

        public string SearchText
        {
            get { return mSearchText; }
        }

        public void Add(SearchResult result)
        {
            mResults.Add(result);
            ListViewItem listItem = new ListViewItem(result.Text);
            listItem.SubItems.Add(result.Item.GetType().Name);
            listItem.SubItems.Add(GetLocation(result.Item));
            // The Tag carries the result to the double-click handler.
            listItem.Tag = result;
            lvwResults.Items.Add(listItem);
        }

        public void SearchFor(IEnumerable items)
        {
            if (items == null)
                return;
            List<IDocumentItem> documentItems = new List<IDocumentItem>();
            foreach (object item in items)
            {
                // Entries that are not IDocumentItem are skipped.
                if (item is IDocumentItem)
                    documentItems.Add(item as IDocumentItem);
            }
            foreach (IDocumentItem item in documentItems)
                SearchFor(item);
        }

        public void SearchFor(IDocumentItem item)
        {
            // Each item once, however often it is reached
            if (item == null || !mSearchedItems.Add(item))
                return;

            string name = GetText(item, "Name");
            string text = GetText(item, "Text");
            // Name is checked first, so an item whose Name and Text both match is listed once,
            // under its Name.
            if (Matches(name))
                Add(new SearchResult(item, name));
            else if (Matches(text))
                Add(new SearchResult(item, text));

            // Runs whether or not the item matched, so the children of a matching item are
            // searched as well.
            item.SearchFor(this);
        }

        #endregion

        #region Event handlers

        private void btnSearch_Click(object sender, EventArgs e)
        {
            StartSearch();
        }

        private void lvwResults_DoubleClick(object sender, EventArgs e)
        {
            if (lvwResults.SelectedItems.Count == 0)
                return;
            // A row whose Tag is not a SearchResult is ignored.
            SearchResult result = lvwResults.SelectedItems[0].Tag as SearchResult;
            if (result == null)
                return;
            result.Item.Select();
            // Setting DialogResult closes a modal dialog, with the chosen item left selected.
            DialogResult = DialogResult.OK;
        }

        #endregion

        /// <summary>
        /// Enter runs a search through AcceptButton; Escape closes through btnClose with
        /// DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSearch = new Label();
            this.edlSearch = new TextBox();
            this.btnSearch = new Button();
            this.lvwResults = new ListView();
            this.colName = new ColumnHeader();
            this.colType = new ColumnHeader();
            this.colLocation = new ColumnHeader();
            this.lblStatus = new Label();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new Point(12, 15);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Text = "Search for:";
            // 
            // edlSearch
            // 
            this.edlSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.edlSearch.Location = new Point(90, 12);
            this.edlSearch.Name = "edlSearch";
            this.edlSearch.Size = new Size(399, 20);
            this.edlSearch.TabIndex = 0;
            // 
            // btnSearch
            // 
            this.btnSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSearch.Location = new Point(497, 10);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new Size(75, 23);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            // 
            // lvwResults
            // 
            this.lvwResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lvwResults.Columns.AddRange(new ColumnHeader[] { this.colName, this.colType, this.colLocation });
            this.lvwResults.FullRowSelect = true;
            this.lvwResults.HideSelection = false;
            this.lvwResults.Location = new Point(12, 42);
            this.lvwResults.MultiSelect = false;
            this.lvwResults.Name = "lvwResults";
            this.lvwResults.Size = new Size(560, 280);
            this.lvwResults.TabIndex = 2;
            this.lvwResults.View = View.Details;
            this.lvwResults.DoubleClick += new EventHandler(this.lvwResults_DoubleClick);
            // 
            // colName
            // 
            this.colName.Text = "Name";
            this.colName.Width = 200;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 130;
            // 
            // colLocation
            // 
            this.colLocation.Text = "Location";
            this.colLocation.Width = 220;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblStatus.Location = new Point(12, 334);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(470, 20);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(497, 331);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // SearchDialog
            // 
            this.AcceptButton = this.btnSearch;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(584, 366);
            this.Controls.Add(this.lblSearch);
            this.Controls.Add(this.edlSearch);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.lvwResults);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 250);
            this.Name = "SearchDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Search";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
