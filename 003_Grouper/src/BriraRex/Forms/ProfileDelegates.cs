/*
 * Declares an internal void delegate that receives a single message string.
 */
namespace BriraRex.Forms
{
    #region Internal Delegates
    internal delegate void OnNewServerMessageHandler(string strMessage);
    #endregion
}
