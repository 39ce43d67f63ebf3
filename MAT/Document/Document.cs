/*
 * Makes the framework document class visible to COM through IDocument, forwarding name, path and
 * saving to the base class.
 */
using System.Runtime.InteropServices;

namespace MAT.Document
{
	[ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(MAT.COM.IDocument))]
	[ComVisible(true)]
    [Guid("401FBE3F-7694-4498-906E-932123EB456C")]
	public class Document : Common.Framework.Document.Document, MAT.COM.IDocument
	{
	    public static new Document Open(string filename)
        {
            return Common.Framework.Document.Document.Open<Document>(filename);
        }

	    #region IDocument Members

        void MAT.COM.IDocument.Save()
	    {
	        // Save is expressed as SaveAs to the document's current full path.
	        base.SaveAs(base.FullName);
	    }

	    string MAT.COM.IDocument.Name
	    {
            get { return base.Name; }
	    }

	    string MAT.COM.IDocument.FullName
	    {
            get { return base.FullName; }
	    }

	    void MAT.COM.IDocument.SaveAs(string path)
	    {
	        base.SaveAs(path);
	    }

	    #endregion
	}
}
