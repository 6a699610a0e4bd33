/*
 * Two static helpers: one reads an embedded text resource whose name is built from the add-in
 * assembly name plus a relative path, and the other opens a file through the Windows shell.
 */
using Welvitor.OfficeAddin.Net.Connect;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;


namespace Welvitor.OfficeAddin.Net.Utils
{
    public class Utilities
    {
        /// <summary>
        /// function used to read specific resource file,
        /// fileName is file name contained in resources.
        /// Addin creates path for given embedded resource file based on executing assembly name
        /// and given resourcePath
        /// </summary>
        /// <param name="resourcePath">embeded resource path without assembly name</param>
        /// <returns>converted string</returns>
        /// <exception cref="System.IO.IOException">Stream and reader can not be opened / exception of type IOException is thrown</exception>
        public static String ReadString( String resourcePath )
        {
            // take name of the assembly
            String assemblyName;
            // The name comes from ConnectBase's assembly, and every ".11" in it is removed; that
            // result, plus a path such as ".UIResources.Ribbon." and a file name, forms the
            // manifest resource name that is looked up in the executing assembly.
            assemblyName = typeof( ConnectBase ).Assembly.GetName().Name;

            // remove version number from Assembly name
            assemblyName = assemblyName.Replace( ".11", "" );

            // create path for downloading manifest file
            Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream( assemblyName + resourcePath );

            // stream can not be NULL
            if ( input == null )
            {
                // GetManifestResourceStream returns null when no resource has exactly that name,
                // and the match is case-sensitive.
                throw new IOException( UI.Properties.Strings.Msg_Error_ErrorAccessingResourceStream );
            }

            // create new StreamReader instance
            // We assume that textFile is UTF8 (see StreamReader constructor,
            // attribute detectEncodingFromByteOrderMarks sets to true)
            StreamReader myFile = new StreamReader( input );

            if ( myFile == null )
            {
                throw new System.IO.IOException( UI.Properties.Strings.Msg_Error_ErrorAccessingResourceFile );
            }

            // read the rest of the file
            String result = myFile.ReadToEnd();

            // Both are closed only after the whole text is read, and closing the reader also
            // closes the stream under it.
            input.Close();
            myFile.Close();

            return result;
        }

        public static void OpenDocument(string fileName)
        {
            System.Diagnostics.ProcessStartInfo processStartInfo = new ProcessStartInfo( fileName );
            // With shell execution Windows opens the file in the program associated with its
            // extension, e.g. a PDF viewer for a .pdf file; no reference to the started process is
            // kept.
            processStartInfo.UseShellExecute = true;
            Process.Start( processStartInfo );
        }
    }
}
