/*
 * Extension that closes a Word document without saving its changes and then releases its NetOffice
 * wrapper; null is ignored.
 */
using NetOffice.WordApi;

namespace ExtensionMethods
{
    public static class DocumentExt
    {
        public static void CloseDoc(this Document Doc)
        {
            if (Doc != null)
            {
                Doc.Close(false);
                Doc.Dispose();
                Doc = null;
            }
        }
    }
}
