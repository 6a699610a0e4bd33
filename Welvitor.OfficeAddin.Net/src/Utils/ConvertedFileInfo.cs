/*
 * Holds the source, temp and target paths for one file being converted to PDF, computing most of
 * them lazily on first read and caching them in private fields. The constructor checks its input,
 * fixes the grouping mode and, by reading TempFolder, creates the temp directory at once.
 * TempFullName, TargetFullName and TargetTempFileName all build on that folder, the source name
 * and the stored extension. FileExistAction must be set before TargetFullName is first read,
 * because that name is not recomputed afterwards. In Together mode the temp name keeps the source
 * name; in other modes it is a fresh GUID.
 */
using Welvitor.OfficeAddin.Net.Common.Enums;
using System;
using System.IO;

namespace Welvitor.OfficeAddin.Net.Utils
{
    /// <summary>
    /// class that contains information about files which were converted to PDF temporary
    /// </summary>
    public class ConvertedFileInfo
    {
        /// <summary>
        /// action to be taken if file already exists in destination directory
        /// </summary>
        private FileExistAction fileExistAction;
        /// <summary>
        /// original file name
        /// </summary>
        private String sourceFileName = String.Empty;
        /// <summary>
        /// filename of temp zip file
        /// </summary>
        private String targetTempPortfolioFileName = String.Empty;
        /// <summary>
        /// original destination directory
        /// </summary>
        private String targetFolder = String.Empty;
        /// <summary>
        /// temp directory
        /// </summary>
        private String tempFullName = String.Empty;
        /// <summary>
        /// temp folder used for conversions
        /// </summary>
        private String tempFolder = String.Empty;
        /// <summary>
        /// file extension
        /// </summary>
        private String tempFileExt = String.Empty;
        /// <summary>
        /// target filename
        /// </summary>
        private String targetFileName = String.Empty;

        /// <summary>
        /// Plain public field that no member of this class reads or writes; it starts as an empty
        /// string.
        /// </summary>
        public String OutlookTempFileName = "";
       
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="sourceFileName">filename</param>
        /// <param name="targetFolder">destination directory/folder</param>
        /// <param name="targetTempPortfolioFileName">filename of temp zip file</param>
        /// <param name="multipleEmailsTo">option if multiple processed emails will be in one or separate pdf's</param>
        /// <exception cref="System.Exception">throw exception if bad input params</exception>
        public ConvertedFileInfo( String sourceFileName, String targetFolder, String targetTempPortfolioFileName, GroupingPDF multipleEmailsTo )
        {

            // Directory.Exists returns false for a null or empty path, so an empty source name and
            // a missing target folder end in the same exception.
            if ( String.IsNullOrEmpty( sourceFileName ) || !Directory.Exists( targetFolder ) )
            {
                throw new System.Exception( UI.Properties.Strings.Msg_Error_IncorrectSourceFileOrTargetDirectory);
            }

            // Must be set before TempFolder is first read below, because TempFolder adds the
            // Portfolio subfolder only in Together mode and does not check the mode again once the
            // folder exists.
            MultipleEmailsTo = multipleEmailsTo;
            this.sourceFileName = sourceFileName;
            this.targetFolder = targetFolder;
            // Reading TempFolder here creates the temp directory during construction; the
            // portfolio name becomes <temp folder>\Portfolio\<given name>.
            this.targetTempPortfolioFileName = Path.Combine( Path.Combine( TempFolder, "Portfolio"), targetTempPortfolioFileName );
            // The extension comes from the lower-cased source name, e.g. "Report.MSG" gives
            // ".msg"; the setter also clears tempFullName so that name is rebuilt with this
            // extension.
            this.TempFileExt = Path.GetExtension( sourceFileName.ToLower() );
        }

        /// <summary>
        /// Gets or sets the original name of the file
        /// </summary>
        public String SourceFileName
        {
            get
            {
                return sourceFileName;
            }
            set
            {
                sourceFileName = value;
            }
        }

        /// <summary>
        /// Gets the temp name of zip file
        /// </summary>
        public String TargetTempPortfolioFileName
        {
            get
            {
                return targetTempPortfolioFileName;
            }
        }

        /// <summary>
        /// Gets or sets the file name within temp folder.
        /// </summary>
        public String TempFullName
        {
            get
            {
                // Computed once and cached; it is rebuilt only while the field is null or empty,
                // which happens after the TempFileExt setter runs or after an empty value is
                // assigned.
                if ( String.IsNullOrEmpty( tempFullName ) && !String.IsNullOrEmpty( SourceFileName ) )
                {
                    // Together mode reuses the source file name inside the temp folder; other
                    // modes use a 32-hex-digit GUID in "N" format followed by a dot, so each
                    // rebuild after a reset gives a new name.
                    tempFullName = Path.Combine( TempFolder, ( GroupingPDF.Together == this.MultipleEmailsTo ? SourceFileName : Guid.NewGuid().ToString( "N" ) + "." )  );
                    // The stored extension is then applied through
                    // FileUtilities.GetChangedFileName with true, the same flag TargetFullName
                    // passes for Overwrite.
                    tempFullName = FileUtilities.GetChangedFileName( tempFullName, TempFileExt, true );
                }
                return tempFullName;
            }
            set
            {
                tempFullName = value;
            }
        }

        /// <summary>
        /// Gets ot sets the target file Name.
        /// If the given file name already exists in the target folder,
        /// a number will be appended to the file name.
        /// </summary>
        public String TargetFullName
        {
            get
            {
                // The target name is fixed on first read, so later changes to FileExistAction,
                // SourceFileName or TargetFolder do not alter it unless the property is first set
                // to null or empty.
                if ( String.IsNullOrEmpty( targetFileName ) )
                {
                    targetFileName = Path.Combine( TargetFolder, SourceFileName );

                    // Only FileExistAction.Overwrite passes true; every other action passes false,
                    // and ".pdf" is always given as the extension.
                    bool overwrite = ( FileExistAction.Overwrite == this.FileExistAction );
                    targetFileName = FileUtilities.GetChangedFileName( targetFileName, ".pdf", overwrite );
                }
                return targetFileName;
            }

            set
            {
                targetFileName = value;
            }
        }


        /// <summary>
        /// Gets the target file name within the temp folder.
        /// </summary>
        public String TargetTempFileName
        {
            get
            {
                // Not cached, so every read recomputes. Together mode derives the PDF name from
                // TempFullName with false; other modes put the target file name, e.g. "Mail.pdf",
                // into the temp folder, which also fixes TargetFullName if it was not read before.
                if (GroupingPDF.Together == this.MultipleEmailsTo)
                {
                    return FileUtilities.GetChangedFileName(TempFullName, ".pdf", false);
                }
                else
                {
                    return Path.Combine(TempFolder, Path.GetFileName(TargetFullName));
                }
            }
        }

        /// <summary>
        /// Gets the full path for the temp directory
        /// </summary>
        public String TempFolder
        {
            get
            {
                // The temp directory is created on the first read and reused afterwards; in
                // Together mode it also gets the Portfolio subfolder that
                // TargetTempPortfolioFileName points into.
                if (String.IsNullOrEmpty( tempFolder ) )
                {
                    tempFolder = FileUtilities.CreateTempDirectory();

                    if (GroupingPDF.Together == this.MultipleEmailsTo)
                    {
                        //create folder for Portfolio conversion
                        string portfolioFolder = Path.Combine(tempFolder, "Portfolio");
                        Directory.CreateDirectory(portfolioFolder);
                    }
                }
                return tempFolder;
            }
        }

        /// <summary>
        /// Gets the target / destination folder
        /// </summary>
        public String TargetFolder
        {
            get
            {
                return targetFolder;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is the last file to process in process list.
        /// </summary>
        public bool IsLastInPackage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating how to handle multiple emails and attachments in one conversion process.
        /// </summary>
        public GroupingPDF MultipleEmailsTo
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the file extension.
        /// Assigning a new value causes the field tempFullName to be reset to enforce new calculation.
        /// </summary>
        public String TempFileExt
        {
            get
            {
                return tempFileExt;
            }
            set
            {
                tempFileExt = value;
                tempFullName = null;
            }
        }

        /// <summary>
        /// Gets or sets the action to be taken if file with the same filename.
        /// already exists in the output directory.
        /// </summary>
        public FileExistAction FileExistAction
        {
            get
            {
                return fileExistAction;
            }
            set
            {
                fileExistAction = value;
            }
        }

        /// <summary>
        /// Gets the temporary PDF of a portfolio item, from which the engine builds the package.
        /// </summary>
        public String TempPDFFullName
        {
            get
            {
                return TargetTempFileName;
            }
        }

        /// <summary>
        /// Gets or sets whether an existing target PDF is replaced; otherwise a number is appended
        /// to the new file's name. Must be set before TargetFullName is first read.
        /// </summary>
        public bool OverwritePDF
        {
            get
            {
                return FileExistAction.Overwrite == this.FileExistAction;
            }
            set
            {
                this.FileExistAction = value ? FileExistAction.Overwrite : FileExistAction.RenameOnClash;
            }
        }

        /// <summary>
        /// Moves the finished temporary PDF (in Together mode the package) to TargetFullName,
        /// replacing a file of that name. A missing temporary PDF, as after a failed conversion,
        /// leaves everything as it is. TempFolder is left for the caller to delete.
        /// </summary>
        public void MoveTempPDFToTargetPDF()
        {
            string tempPDF = ( GroupingPDF.Together == this.MultipleEmailsTo ) ? TargetTempPortfolioFileName : Path.Combine( TempFolder, Path.GetFileName( TargetFullName ) );
            if ( !File.Exists( tempPDF ) )
            {
                return;
            }
            if ( File.Exists( TargetFullName ) )
            {
                File.Delete( TargetFullName );
            }
            File.Move( tempPDF, TargetFullName );
        }

    } // class
} // namespace
