/*
 * Exposes the add-in to COM callers as IOfficeAddinUtilities, with no class interface of its own.
 * Each method passes its work to the AddinManager of the ConnectBase given at construction, and
 * several wrap the call in a StackTracer scope.
 */
using System.Runtime.InteropServices;

using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Connect
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class OfficeAddinUtilities : StandardOleMarshalObject, IOfficeAddinUtilities
    {
        private ConnectBase m_Connect;

        public OfficeAddinUtilities(ConnectBase Connect)
        {
            // The tracer is disposed at the end of the using block, so its scope covers exactly
            // the wrapped call.
            using (new StackTracer("OfficeAddinUtilities.ctor", Connect))
            {
                this.m_Connect = Connect;
            }
        }

        #region IOfficeAddinUtilities Members

        public long GeneratePreProcessInfo(string xmlFileName, string optionFileName)
        {
            using (new StackTracer("OfficeAddinUtilities.GeneratePreProcessInfo", xmlFileName, optionFileName))
            {
                return m_Connect.AddinManager.GeneratePreProcessInfo(xmlFileName, optionFileName);
            }
        }
        public object OpenDocument(string sFileName)
        {
            using (new StackTracer("OfficeAddinUtilities.OpenDocument", sFileName))
            {
                return m_Connect.AddinManager.OpenDocument(sFileName);
            }
        }
        public bool CreatePdf()
        {
            using (new StackTracer("OfficeAddinUtilities.CreatePdf"))
            {
                // The flag is set before conversion so the manager can tell the request came
                // through this interface; this method never resets it.
                m_Connect.AddinManager.IsExternalCall = true;
                return m_Connect.AddinManager.CreatePDF();
            }
        }
        public bool SetOption(int option, object value)
        {
            // Short-circuit OR offers the option to the create-PDF setter, then the security
            // setter, then the application-specific one; the first to accept it stops the chain,
            // and false means none took it.
            return m_Connect.AddinManager.PutOptionCreatePDF(option, value) || m_Connect.AddinManager.PutOptionSecurePDF(option, value) || m_Connect.AddinManager.PutOptionSpecific(option, value);
        }
        public object GetOption(int option)
        {
            return null;
        }
        public object DumpOptions()
        {
            string dump = m_Connect.AddinManager.DumpOptions();
            return dump;
        }
        #endregion
    }
}
