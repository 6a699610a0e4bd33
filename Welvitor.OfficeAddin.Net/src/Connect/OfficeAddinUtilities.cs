/*
 * Gives COM callers access to the add-in: each method forwards its arguments to the AddinManager
 * of the ConnectBase supplied at construction and returns the result unchanged. Most methods run
 * inside a StackTracer using block that receives the method name and arguments; SetOption and
 * DumpOptions forward directly without tracing. ClassInterfaceType.None exposes only the
 * IOfficeAddinUtilities members to COM. StandardOleMarshalObject makes calls from other apartments
 * use standard COM marshaling.
 */
using System;
using System.Runtime.InteropServices;
using Welvitor.OfficeAddin.Net.Common;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Connect
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class OfficeAddinUtilities : StandardOleMarshalObject, IOfficeAddinUtilities
    {
        /// <summary>
        /// Assigned once in the constructor and never null-checked, so a null Connect fails at the
        /// first forwarded call.
        /// </summary>
        private ConnectBase m_Connect;
        public OfficeAddinUtilities(ConnectBase Connect)
        {
            using (new StackTracer("OfficeAddinUtilities.ctor", Connect))
            {
                m_Connect = Connect;
            }
        }

        public long GeneratePreProcessInfo(string xmlFileName, string optionFileName)
        {
            long hr;
            using (new StackTracer("OfficeAddinUtilities.GeneratePreProcessInfo", xmlFileName, optionFileName))
            {
                hr = m_Connect.AddinManager.GeneratePreProcessInfo(xmlFileName, optionFileName);
            }
            return hr;
        }
        public long GeneratePreProcessInfoSharp(string xmlFileName, bool convertLinks, bool convertHeadings)
        {

            long hr;
            using (new StackTracer("OfficeAddinUtilities.GeneratePreProcessInfoSharp", xmlFileName, convertLinks, convertHeadings))
            {
                hr = m_Connect.AddinManager.GeneratePreProcessInfoSharp(xmlFileName, convertLinks, convertHeadings);
            }
            return hr;
        }

        public object OpenDocument(string[] fileNameArray)
        {
            object documentOut;
            // The file names are joined for the trace, so {"a.docx","b.docx"} is traced as
            // "a.docx;b.docx". A null array throws inside String.Join before the manager is
            // called.
            using (new StackTracer("OfficeAddinUtilities.OpenDocument", (String.Join(";", fileNameArray))))
            {
                documentOut = m_Connect.AddinManager.OpenDocument(fileNameArray);
            }
            return documentOut;
        }

        public bool CreatePdf()
        {
            bool resultCreatePDF;
            using (new StackTracer("OfficeAddinUtilities.CreatePdf"))
            {
                // The flag is set before CreatePDF and nothing here resets it, so it stays true
                // after the call returns or throws.
                m_Connect.AddinManager.IsExternalCall = true;
                resultCreatePDF = m_Connect.AddinManager.CreatePDF();
            }
            return resultCreatePDF;
        }



        public bool SetOption(string option, object value)
        {
            return m_Connect.AddinManager.SetOption(option, value);
        }

        public object DumpOptions()
        {
            return m_Connect.AddinManager.DumpOptions();
        }
    }
}
