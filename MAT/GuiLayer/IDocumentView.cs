/*
 * Lets a document view be activated or deactivated.
 */
using System.Windows.Forms;
using Common.Framework.Document;

namespace MAT.GuiLayer
{
	public interface IDocumentView
	{
		void Activate(bool activate);
	}
}
