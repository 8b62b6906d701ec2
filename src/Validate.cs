namespace XnaValidate
{
#if DEBUG
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;

    /// <summary>
    /// Runs the validation app
    /// </summary>
    public class Validate
    {
        private string _sPath;
        private bool _bRecurse;
        private bool _bIsFolder;
        private XmlTextWriter _writerLog;
        private XmlSchemaCollection _schemaColl;

        /// <summary>
        /// Check the params, open the log and load the schema
        /// </summary>
        /// <param name="sPath"></param>
        /// <param name="bRecurse"></param>
        /// <param name="sLogFile"></param>
        public Validate(string sPath, bool bRecurse, string sLogFile)
        {
            string sError;

            if (Directory.Exists(sPath))
            {
                _bIsFolder = true;
            }
            else
            {
                if (sPath == ".")
                {
                    sPath = Directory.GetCurrentDirectory();
                    _bIsFolder = true;
                }
                else
                {
                    if (File.Exists(sPath))
                    {
                        _bIsFolder = false;
                    }
                    else
                    {
                        sError = "ERROR: " + sPath + " does not exist.";

                        throw new Exception(sError);
                    }
                }
            }
                
            if (!_bIsFolder && bRecurse)
            {
                sError = "ERROR: You can't recurse " + sPath + ".";

                throw new Exception(sError);
            }

            _sPath = sPath;
            _bRecurse = bRecurse;

            _writerLog = new XmlTextWriter(sLogFile, System.Text.Encoding.GetEncoding(1252));
            _writerLog.Formatting = Formatting.Indented;

            string sXNASrcRoot = Environment.GetEnvironmentVariable("LocalRoot");
            if (null == sXNASrcRoot)
            {
                sXNASrcRoot = "c:\\xnasrc\\main";
            }

            string sXSD = sXNASrcRoot + "\\private\\ue\\build\\xslt\\base\\xanx.xsd";

            // Force the base schema definition file
            _schemaColl = new XmlSchemaCollection();
            XmlTextReader rXSD = new XmlTextReader(sXSD);
            try
            {
                _schemaColl.Add(null, rXSD);
            }
            catch (Exception)
            {
                // Without the schema nothing is validated: release the log
                _writerLog.Close();
                throw;
            }
            finally
            {
                rXSD.Close();
            }
        }

        /// <summary>
        /// Start validating all XML files in the directory
        /// and any sub-directories if the recursive flag
        /// was set.
        /// </summary>
        private void ValidateDirectory(string sPath, ref int iPass, ref int iFail)
        {
            string[] xmlFiles;
            
            if (_bIsFolder)
            {
                xmlFiles = Directory.GetFiles(sPath, "*.xml");
            }
            else
            {
                // Only one file to check
                xmlFiles = new string[1] { sPath };
            }

            foreach (string xmlFile in xmlFiles)
            {
                XmlFile file = new XmlFile(xmlFile, _schemaColl, _writerLog);

                if (file.Validate())
                {
                    ++iPass;
                }
                else
                {
                    ++iFail;
                }
            }

            // Get all subdirectories and call this function again
            if (_bIsFolder && _bRecurse)
            {
                string[] subDirs = Directory.GetDirectories(sPath);

                foreach (string subDir in subDirs)
                {
                    ValidateDirectory(subDir, ref iPass, ref iFail);
                }
            }
        }

        /// <summary>
        /// Start the validation process
        /// </summary>
        /// <returns>count of failures</returns>
        public int Start()
        {
            int iPass = 0;
            int iFail = 0;

            _writerLog.WriteStartDocument();
            _writerLog.WriteStartElement("validationlog");
            _writerLog.WriteAttributeString("schema", "XNA");

            ValidateDirectory(_sPath, ref iPass, ref iFail);

            _writerLog.WriteStartElement("summary");
            _writerLog.WriteAttributeString("pass", iPass.ToString());
            _writerLog.WriteAttributeString("failed", iFail.ToString());
            _writerLog.WriteEndElement();
            _writerLog.WriteEndDocument();

            _writerLog.Close();

            Utility.WriteLine("Validation complete.");
            Utility.WriteLine("\t" + iPass.ToString()
                + " files are valid.");
            Utility.WriteLine("\t" + iFail.ToString()
                + " files failed the schema.");
            
            return iFail;
        }
    }
#else // DEBUG
// xbox/release does nothing
    class Validate
    {
        public Validate(string sPath, bool bRecurse, string sLogFile)
        {
        }

        public int Start()
        {
            return 0;
        }
    }
#endif // DEBUG
}
