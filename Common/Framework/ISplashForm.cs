/*
 * Contract for a splash form that can show a changing status text.
 */
using System.Windows.Forms;


namespace Common.Framework
{
    /// <summary>
    /// This Interface sets the Text of the StatusInfo Field on a Splash Form
    /// </summary>
    public interface ISplashForm
    {
        void SetStatusInfo(string NewStatusInfo);
    }
}
