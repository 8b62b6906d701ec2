namespace XnaValidate
{
#if DEBUG
    using System;
    using System.Xml;
    using System.Xml.Schema;
    using System.IO;

    /// <summary>
    /// A single XML file validated against the schema
    /// </summary>
    public class XmlFile
    {
        private bool _bValidFile;
        private string _sFile;
        private string _sDoc;
        private XmlTextWriter _writerLog;
        private XmlSchemaCollection _schemaColl;

        /// <summary>
        /// Read the file and keep the schema and log
        /// </summary>
        /// <param name="sFile"></param>
        /// <param name="schemaColl">already loaded</param>
        public XmlFile(string sFile,
            XmlSchemaCollection schemaColl, XmlTextWriter log)
        {
            StreamReader sr = null;

            _sFile = sFile;

            try
            {
                sr = new StreamReader(sFile);

                _sDoc = sr.ReadToEnd();
            }
            catch (Exception)
            {
                // Validate() logs the file it can't read as an error
            }

            _writerLog = log;

            _schemaColl = schemaColl;

            if (null != sr)
            {
                sr.Close();
            }
            sr = null;

            _bValidFile = true;
        }

        /// <summary>
        /// validate the file against the schema
        /// </summary>
        /// <returns>true for success</returns>
        public bool Validate()
        {
            XmlTextReader rxml = null;
            XmlValidatingReader r = null;

            try
            {
                rxml = new XmlTextReader(_sFile);

                r = new XmlValidatingReader(rxml);

                r.Schemas.Add(_schemaColl);

                // Set the validation event handler.
                r.ValidationType = ValidationType.Schema;
                r.ValidationEventHandler +=
                    new ValidationEventHandler(XmlValidatingHandler);

                // Read XML data
                while (r.Read())
                {
                }
            }
            catch (XmlException ex)
            {
                Utility.WriteLine("ERROR:{0}", ex.Message);

                WriteError("XmlException", ex.Message);
            }
            catch (Exception ex)
            {
                Utility.WriteLine("ERROR:{0}", ex.Message);

                WriteError("Unknown Exception", ex.Message);
            }
            finally
            {
                r.Close();
                r = null;
                rxml.Close();
                rxml = null;
            }

            if (!_bValidFile)
            {
                _writerLog.WriteEndElement();
            }

            return _bValidFile;
        }

        private void WriteError(string sType, string sDesc)
        {
            if (_bValidFile)
            {
                _writerLog.WriteStartElement("error");
                _writerLog.WriteAttributeString("type", sType);
                _writerLog.WriteAttributeString("file", _sFile);
            }
            _writerLog.WriteStartElement("desc");
            _writerLog.WriteString(sDesc);
            _writerLog.WriteEndElement();

            _bValidFile = false;
        }

        
        private void XmlValidatingHandler(object sender, ValidationEventArgs args)
        {
            if (_bValidFile)
            {
                _writerLog.WriteStartElement("error");
                _writerLog.WriteAttributeString("type", "xsd");
                _writerLog.WriteAttributeString("file", _sFile);
                Utility.WriteLine("XSD error in {0}", _sFile);
            }

            _writerLog.WriteStartElement("desc");
            string sMsg = args.Message;
            string sSearchFor = " An error occurred at ";
            int iLoc = sMsg.IndexOf(sSearchFor);
            if (-1 != iLoc) // -1 = not found
            {
                sMsg = sMsg.Substring(0, iLoc).Trim();
                string sFmt = "({0},{1})";
                string sLine = String.Format(sFmt,
                    args.Exception.LineNumber,
                    args.Exception.LinePosition);

                _writerLog.WriteAttributeString("pos", sLine);
            }

            _writerLog.WriteString(sMsg);
            _writerLog.WriteEndElement(); // desc

            _bValidFile = false;
        }
    }
#else // DEBUG
// xbox/release does nothing
    class XmlFile
    {
    }
#endif // DEBUG
}
