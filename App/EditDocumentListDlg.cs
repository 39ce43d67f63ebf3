/*
 * Edits a working copy of MainWindow.Settings.FavDocuments held in the list box. The constructor
 * loads the stored paths and the saved dialog size. The add, remove, remove-all and move handlers
 * change only the list box items. Only the save button writes the items back to the settings list,
 * so closing any other way leaves the stored list unchanged. The dialog size is saved on every
 * close, and each item is drawn as its file name plus a folder path shortened to fit the current
 * width.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace App
{
    public partial class EditDocumentListDlg : Form
    {
        public EditDocumentListDlg()
        {
            this.InitializeComponent();

            // add extern doc to favorite list document 
            foreach (string favDoc in MainWindow.Settings.FavDocuments)
            {
                this.documentListBox.Items.Add(favDoc);
            }

            // Set after InitializeComponent so the stored size replaces the size applied from the
            // designer resources.
            this.Size = MainWindow.Settings.FavDocumentsDlgSize;
        }

        /// <summary>
        /// Adds a extern document
        /// </summary>
        private void addDocumentBtn_Click(System.Object sender, System.EventArgs e)
        {
            if (MainWindow.ShowFileDialog(this.openFileDlg) == DialogResult.OK)
            {
                foreach (string filename in this.openFileDlg.FileNames)
                {
                    // Contains uses string equality, so an exact repeat is skipped but the same
                    // path with different letter case is added again.
                    if (!this.documentListBox.Items.Contains(filename))
                    {
                        this.documentListBox.Items.Add(filename);
                    }
                }
            }
        }

        private void removeDocumentBtn_Click(System.Object sender, System.EventArgs e)
        {
            // get the selected index of favorite list document
            int index = this.documentListBox.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected, and then nothing is removed.
            if (index != -1)
            {
                this.documentListBox.Items.RemoveAt(index);

                // The selection stays on the same index, which now holds the next entry; if the
                // last entry was removed, the new last one is selected, e.g. 3 items, remove index
                // 2, count becomes 2, so index 1 is selected. If the list is now empty, nothing is
                // selected.
                if (index != this.documentListBox.Items.Count)
                {
                    this.documentListBox.SelectedIndex = index;
                }
                else if (index != 0)
                {
                    this.documentListBox.SelectedIndex = index - 1;
                }
            }
        }

        /// <summary>
        /// Item down in favorite list document
        /// </summary>
        private void documentDownBtn_Click(System.Object sender, System.EventArgs e)
        {
            // get the selected index of favorite list document
            int index = this.documentListBox.SelectedIndex;

            // Skips when nothing is selected or the entry is already last.
            if (index != -1 && index != (this.documentListBox.Items.Count - 1))
            {
                object itemObject = this.documentListBox.Items[index];
                this.documentListBox.Items[index] = this.documentListBox.Items[index + 1];
                this.documentListBox.Items[index + 1] = itemObject;
                // Reselecting the moved entry lets repeated clicks keep moving the same document.
                this.documentListBox.SelectedIndex = index + 1;
            }
        }

        /// <summary>
        /// Item up in favorite list document
        /// </summary>
        private void documentUpBtn_Click(System.Object sender, System.EventArgs e)
        {
            // get the selected index of favorite list document
            int index = this.documentListBox.SelectedIndex;

            // Also covers -1, so nothing happens without a selection or on the first entry.
            if (index > 0)
            {
                object itemObject = this.documentListBox.Items[index];
                this.documentListBox.Items[index] = this.documentListBox.Items[index - 1];
                this.documentListBox.Items[index - 1] = itemObject;
                this.documentListBox.SelectedIndex = index - 1;
            }
        }

        /// <summary>
        /// Called when the save clicked.
        /// </summary>
        private void formSaveBtn_Click(System.Object sender, System.EventArgs e)
        {
            // save document list
            this.saveDropDownDocuments();

            this.Close();
        }

        /// <summary>
        /// Called when the save button has been clicked.
        /// </summary>
        private void saveDropDownDocuments()
        {
            // Cleared and refilled in list order so removals and reordering both reach the
            // settings.
            MainWindow.Settings.FavDocuments.Clear();

            foreach (string docName in this.documentListBox.Items)
            {
                MainWindow.Settings.FavDocuments.Add(docName);
            }
        }

        /// <summary>
        /// Closes the form sender.
        /// </summary>
        private void FormCloseBtn_Click(System.Object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void documentListBox_DrawItem(System.Object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            e.DrawBackground();

            // Index is -1 when there is no item to draw, e.g. an empty list; then only the
            // background and focus rectangle are drawn.
            if (e.Index != -1)
            {
                string path = this.documentListBox.Items[e.Index].ToString();
                string filename = System.IO.Path.GetFileNameWithoutExtension(path);
                string filepath = Path.GetDirectoryName(path);

                // Calculates the maximum width of the path name.
                Size size = this.documentListBox.ClientSize;

                // Measures the width of the text(filename + "()").
                size.Width -= TextRenderer.MeasureText(filename + " ()", e.Font).Width;

                // Fit the text replacing needed text with "..."
                TextRenderer.MeasureText(filepath, e.Font, size, TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);

                // Cut the text at the null character.
                int nullIndex = filepath.IndexOf('\0');
                if (nullIndex != -1)
                {
                    filepath = filepath.Substring(0, nullIndex);
                }

                string itemString = string.Format("{0} ({1})", filename, filepath);

                using (SolidBrush brush = new SolidBrush(e.ForeColor))
                {
                    e.Graphics.DrawString(itemString, e.Font, brush, e.Bounds, StringFormat.GenericDefault);
                }
            }

            e.DrawFocusRectangle();
        }

        private void documentListBox_SizeChanged(System.Object sender, System.EventArgs e)
        {
            // The shortened path depends on the client width, so every item is redrawn after a
            // resize.
            this.documentListBox.Refresh();
        }

        /// <summary>
        /// Called when the form closes.
        /// </summary>
        private void EditDocumentListDlg_FormClosing(System.Object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Runs for both the save and the close buttons, so the size is kept even when the list
            // edits are discarded.
            MainWindow.Settings.FavDocumentsDlgSize = this.Size;
        }

        private void removeAllBtn_Click(object sender, EventArgs e)
        {
            // Only the list box is cleared; the settings list stays as it is unless save is
            // clicked.
            this.documentListBox.Items.Clear();
        }
    }
}
