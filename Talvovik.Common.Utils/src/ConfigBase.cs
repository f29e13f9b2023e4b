/*
 * Reads and writes typed settings in an XML file, where a setting is an element addressed either
 * as section/key directly below the document root or by element name below a given parent node.
 * LoadXml has to run before anything else, since every reader and writer goes through the loaded
 * document. Typed readers take the element text, parse it with invariant number formatting and
 * wrap a failure in ConfigException carrying the raw text, key and section. Writers change the
 * in-memory document and save the whole file to the loaded path on each call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using Talvovik.Common.Geometry;

namespace Talvovik.Common.Utils
{
    /// <summary>
    /// Raised by the readers and writers for missing keys, unparsable values, absent paths and
    /// failed writes; when a parse or I/O error caused it, that error is kept as the inner
    /// exception.
    /// </summary>
    public class ConfigException : Exception
    {
        public ConfigException(string message) : base(message) { }
        public ConfigException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Subclasses call LoadXml, then expose their own settings through these protected helpers.
    /// Section/key overloads throw ConfigException for a missing key, while the XmlNode overloads
    /// report a missing element as a parse failure with an empty value.
    /// </summary>
    public abstract class ConfigBase
    {
        /// <summary>
        /// Null until LoadXml runs, and every section/key helper dereferences it, so LoadXml must
        /// come first.
        /// </summary>
        protected XmlDocument m_configFile;
        private string m_filename;

        /// <summary>
        /// Null before LoadXml; it is the path SaveConfigFile writes back to.
        /// </summary>
        public string Filename { get { return m_filename; } }

        /// <summary>
        /// The filename is stored before loading, so if Load throws, Filename already reports the
        /// new path while the document is left empty.
        /// </summary>
        protected void LoadXml(string filename)
        {
            m_filename = filename;
            m_configFile = new XmlDocument();
            m_configFile.Load(m_filename);
        }
    
        /// <summary>
        /// Section and key are placed into the XPath text as they are, so they must be plain
        /// element names; for section "Camera" and key "Gain" the query is "./Camera/Gain" from the
        /// root element.
        /// </summary>
        protected bool IsKeyExist(string section, string key)
        {
            return m_configFile.DocumentElement.SelectSingleNode(string.Format("./{0}/{1}", section, key)) != null;
        }

        /// <summary>
        /// Missing keys throw ConfigException here; most typed section/key readers build on this
        /// overload.
        /// </summary>
        protected string ReadString(string section, string key)
        {
            return ReadString(section, key, true);
        }

        /// <summary>
        /// Returns null for a missing element instead of throwing, and InnerText joins the text of
        /// all descendants, so nested markup comes back flattened.
        /// </summary>
        protected string ReadString(XmlNode parentNode, string elementName)
        {
            XmlNode node = parentNode.SelectSingleNode(string.Format("./{0}", elementName));

            string outValue = null;
            try
            {
                if (node != null)
                {
                    outValue = node.InnerText;
                }
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to Int. Key name: <{1}> Section name: <{2}>", node.InnerText, elementName, parentNode.Name), ex);
            }
            return outValue;
        }


        /// <summary>
        /// With throwException false a missing key yields null; an element that exists but is empty
        /// yields "" either way.
        /// </summary>
        protected string ReadString(string section, string key, bool throwException)
        {
            string outValue = null;

            XmlNode node = m_configFile.DocumentElement.SelectSingleNode(string.Format("./{0}/{1}", section, key));
            if (node != null)
            {                
                outValue = node.InnerText;
            }
            else if (throwException)
            {
                throw new ConfigException(string.Format("Can not read key <{0}> from section <{1}> from Configutation file", key, section));
            }

            return outValue;
        }

        /// <summary>
        /// Returns null when the key is missing; a found node can serve as parentNode for the
        /// XmlNode overloads.
        /// </summary>
        protected XmlNode GetSingleNode(string section, string key)
        {
            return m_configFile.DocumentElement.SelectSingleNode(string.Format("./{0}/{1}", section, key));
        }


        /// <summary>
        /// Splits on "\r\n" pairs only and drops empty entries, so "a\r\n\r\nb" gives two items,
        /// "a" and "b"; a missing key throws from ReadString.
        /// </summary>
        protected string[] ReadStrings(string section, string key)
        {
            string data = ReadString(section, key);
            return data.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }


        /// <summary>
        /// Text starting with lowercase "0x" is parsed as hex, so "0x1F" gives 31 and "0xFFFFFFFF"
        /// gives -1 because the hex digits fill all 32 bits; "0X1F" takes the decimal path and
        /// fails.
        /// </summary>
        protected int ReadInt(XmlNode parentNode, string elementName)
        {
            XmlNode node = parentNode.SelectSingleNode(string.Format("./{0}", elementName));

            try
            {
                if (node.InnerText.StartsWith("0x"))
                    return Int32.Parse(node.InnerText.Substring(2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo);
                else
                    return Int32.Parse(node.InnerText, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception ex)
            {
                // If the element is missing, node is null. The NullReferenceException is caught,
                // and the message shows the missing value as empty.
                throw new ConfigException(string.Format("Can not parse key value '{0}' to Int. Key name: <{1}> Section name: <{2}>", node?.InnerText, elementName, parentNode.Name), ex);
            }


        }
        
        /// <summary>
        /// ReadString runs outside the try, so a missing key surfaces as its own ConfigException
        /// rather than as a parse error, and a null data never reaches StartsWith.
        /// </summary>
        protected int ReadInt(string section, string key)
        {
            string data = ReadString(section, key);
            try
            {
                if (data.StartsWith("0x"))
                    return Int32.Parse(data.Substring(2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo);
                else
                    return Int32.Parse(data, NumberFormatInfo.InvariantInfo);
            }
            catch(Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to Integer. Key name: <{1}> Section name: <{2}>",data, key, section), ex);
            }
        }

        /// <summary>
        /// Decimal only, range -32768 to 32767; "40000" fails with an OverflowException as the
        /// inner exception.
        /// </summary>
        protected short ReadShort(string section, string key)
        {
            string data = ReadString(section, key);

            try
            {
                return Int16.Parse(data, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to Short. Key name: <{1}> Section name: <{2}>", data, key, section), ex);
            }
        }


        /// <summary>
        /// Accepts 0 to 65535; a negative value such as "-1" or anything larger ends in
        /// ConfigException.
        /// </summary>
        protected ushort ReadUShort(string section, string key)
        {
            string data = ReadString(section, key);
            try
            {
                return ushort.Parse(data, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to UShort. Key name: <{1}> Section name: <{2}>", data, key, section), ex);
            }
        }

        /// <summary>
        /// Accepts 0 to 255, so "256" or "-1" ends in ConfigException.
        /// </summary>
        protected byte ReadByte(string section, string key)
        {
            string data = ReadString(section, key);
            try
            {
                return byte.Parse(data, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to Byte. Key name: <{1}> Section name: <{2}>", data, key, section), ex);
            }
        }

        /// <summary>
        /// Parsing uses the invariant culture, so the decimal separator is a dot whatever the
        /// machine's regional settings are.
        /// </summary>
        protected float ReadFloat(XmlNode parentNode, string elementName)
        {
            XmlNode node = parentNode.SelectSingleNode(string.Format("./{0}", elementName));

            try
            {
                return float.Parse(node.InnerText, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to Float. Key name: <{1}> Section name: <{2}>", node?.InnerText, elementName, parentNode.Name), ex);
            }
        }

        /// <summary>
        /// A missing key throws from ReadString before any parsing.
        /// </summary>
        protected float ReadFloat(string section, string key)
        {
            string data = ReadString(section, key);
            try
            {
                return float.Parse(data, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to Float. Key name: <{1}> Section name: <{2}>", data, key, section), ex);
            }
        }

        /// <summary>
        /// Same text format as ParsePoint, taken from a child element; a missing element is
        /// reported through the caught NullReferenceException with an empty value.
        /// </summary>
        protected PointF ReadPoint(XmlNode parentNode, string elementName)
        {
            XmlNode node = parentNode.SelectSingleNode(string.Format("./{0}", elementName));

            try
            {
                return ParsePoint(node.InnerText);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to PointF. Key name: <{1}> Section name: <{2}>", node?.InnerText, elementName, parentNode.Name), ex);
            }
        }

        protected PointF ReadPoint(string section, string key)
        {
            string data = ReadString(section, key);
            try
            {
                return ParsePoint(data);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to PointF (x,y). Key name: {1} Section name: {2}", data, key, section), ex);
            }
        }

        /// <summary>
        /// Splits on commas and parses the first two parts, so "1.5, -2" gives (1.5, -2) because
        /// surrounding spaces are allowed, and extra parts are ignored. Fewer than two parts throws
        /// IndexOutOfRangeException, which only the ReadPoint callers wrap.
        /// </summary>
        protected PointF ParsePoint(string value)
        {
            var listValues = value.Split(',');
            return new PointF(
                Single.Parse(listValues[0], NumberFormatInfo.InvariantInfo),
                Single.Parse(listValues[1], NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Both parts must be integers: "10,20" gives (10, 20), while "1.5,2" fails.
        /// </summary>
        protected Point ReadPointInt(string section, string key)
        {
            string data = ReadString(section, key);
            try
            {
                string[] stringlist = data.Split(',');
                    return new Point(
                        Int32.Parse(stringlist[0], NumberFormatInfo.InvariantInfo),
                        Int32.Parse(stringlist[1], NumberFormatInfo.InvariantInfo));
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to Point (x,y). Key name: {1} Section name: {2}", data, key, section), ex);
            }
        }


        /// <summary>
        /// Text is "width,height" in integers, e.g. "640,480" gives Size(640, 480); parts after the
        /// second are ignored.
        /// </summary>
        protected Size ReadSize(string section, string key)
        {
            string data = ReadString(section, key);
            try
            {
                string[] stringlist = data.Split(',');
                return new Size(
                    Int32.Parse(stringlist[0], NumberFormatInfo.InvariantInfo),
                    Int32.Parse(stringlist[1], NumberFormatInfo.InvariantInfo));
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to Size (x,y). Key name: {1} Section name: {2}", data, key, section), ex);
            }
        }

        protected PointF[] ReadPoints(string section, string key)
        {
            string data = ReadString(section, key);

            List<PointF> list = new List<PointF>();

            // Each match needs a decimal point in both numbers and a following semicolon; a number
            // may carry a minus sign. The trailing ".*" also swallows the rest of the line, so the
            // pattern matches at most once per line.
            foreach (Match match in Regex.Matches(data, @"\s*(-?\d+\.\d+)\s*,\s*(-?\d+\.\d+)\s*;.*"))
            {
                list.Add(new PointF(
                    Single.Parse(match.Groups[1].Value, NumberFormatInfo.InvariantInfo),
                    Single.Parse(match.Groups[2].Value, NumberFormatInfo.InvariantInfo)));
            }

            // Lines that don't match are skipped silently, so "1.0, 2.0;\r\n3, 4;" yields one
            // point; only a value with no matching line at all is rejected.
            if (list.Count == 0)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to points array. Key name: {1} Section name: {2}", data, key, section));
            }

            return list.ToArray();

        }

        /// <summary>
        /// bool.Parse accepts "true" or "false" in any letter case with surrounding spaces; "1" or
        /// "yes" fail.
        /// </summary>
        protected bool ReadBool(XmlNode parentNode, string elementName)
        {
            XmlNode node = parentNode.SelectSingleNode(string.Format("./{0}", elementName));

            try
            {
                return bool.Parse(node.InnerText);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value '{0}' to Boolean. Key name: <{1}> Section name: <{2}>", node?.InnerText, elementName, parentNode.Name), ex);
            }
        }


        /// <summary>
        /// Missing or unparsable values throw ConfigException.
        /// </summary>
        protected bool ReadBool(string section, string key)
        {
            return ReadBool(section, key, true);
        }

        /// <summary>
        /// With throwException false a missing key and an unparsable value both give false, so that
        /// result can't be told apart from an explicit "false".
        /// </summary>
        protected bool ReadBool(string section, string key, bool throwException)
        {
            bool outputValue = false;
            string data = ReadString(section, key, throwException);

            try
            {
                if (data != null)
                {
                    outputValue = bool.Parse(data);
                }
            }
            catch (Exception ex)
            {
                if (throwException)
                    throw new ConfigException(string.Format("Can not parse key value '{0}' to Boolean. Key name: <{1}> Section name: <{2}>", data, key, section), ex);
            }
            return outputValue;
        }

        /// <summary>
        /// Try parse parameter as Boolean
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns>False if unsuccessful</returns>
        protected bool ReadBoolTry(string section, string key)
        {
            // ReadBool with false already turns missing or bad values into false; this catch also
            // covers failures before any value is read, such as a call before LoadXml or a key
            // name that isn't valid XPath.
            bool result = false;
            try
            {
                result = ReadBool(section, key, false);
            }
            catch
            {
                result = false;
            }            
            return result;
        }

        /// <summary>
        /// Order is left,top,width,height, the same order WriteRectangle writes, so "10,20,300,200"
        /// gives a rectangle whose right edge is 310 and bottom 220.
        /// </summary>
        protected System.Drawing.Rectangle ReadRectangle(string section, string key)
        {
            string data = ReadString(section, key);

            try
            {
                string[] stringlist = data.Split(',');
                    return new System.Drawing.Rectangle(
                        Int32.Parse(stringlist[0], NumberFormatInfo.InvariantInfo),
                        Int32.Parse(stringlist[1], NumberFormatInfo.InvariantInfo),
                        Int32.Parse(stringlist[2], NumberFormatInfo.InvariantInfo),
                        Int32.Parse(stringlist[3], NumberFormatInfo.InvariantInfo));
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to Rectangle (left,top,width,height). Key name: {1} Section name: {2}", data, key, section), ex);
            }
                
            
        }

        /// <summary>
        /// Same order with float parts; fewer than four parts fails with IndexOutOfRangeException
        /// inside the try and becomes ConfigException.
        /// </summary>
        protected RectangleF ReadRectangleF(string section, string key)
        {
            string data = ReadString(section, key);

            try
            {
                string[] stringlist = data.Split(',');
                return new RectangleF(
                    Single.Parse(stringlist[0], NumberFormatInfo.InvariantInfo),
                    Single.Parse(stringlist[1], NumberFormatInfo.InvariantInfo),
                    Single.Parse(stringlist[2], NumberFormatInfo.InvariantInfo),
                    Single.Parse(stringlist[3], NumberFormatInfo.InvariantInfo));
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to RectangleF (left,top,width,height). Key name: {1} Section name: {2}", data, key, section), ex);
            }
                
            
        }

        /// <summary>
        /// Reads the rectangle from a child element of parentNode; a missing element surfaces as
        /// ConfigException with an empty value.
        /// </summary>
        protected RectangleF ReadRectangleF(XmlNode parentNode, string elementName)
        {
            var node = parentNode.SelectSingleNode(string.Format("./{0}", elementName));
            try
            {
                string[] stringlist = node.InnerText.Split(',');
                return new RectangleF(
                    Single.Parse(stringlist[0], NumberFormatInfo.InvariantInfo),
                    Single.Parse(stringlist[1], NumberFormatInfo.InvariantInfo),
                    Single.Parse(stringlist[2], NumberFormatInfo.InvariantInfo),
                    Single.Parse(stringlist[3], NumberFormatInfo.InvariantInfo));
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to RectangleF (left,top,width,height). Key name: {1} Section name: {2}", node?.InnerText, elementName, parentNode.Name), ex);
            }
        }

        /// <summary>
        /// Text is "x,y,z", e.g. "0.5,1,-2"; parts after the third are ignored.
        /// </summary>
        protected Point3D ReadPoint3D(XmlNode parentNode, string elementName)
        {
            XmlNode node = parentNode.SelectSingleNode(string.Format("./{0}", elementName));

            try
            {
                string[] stringlist = node.InnerText.Split(',');
                return new Point3D(
                    Single.Parse(stringlist[0], NumberFormatInfo.InvariantInfo),
                    Single.Parse(stringlist[1], NumberFormatInfo.InvariantInfo),
                    Single.Parse(stringlist[2], NumberFormatInfo.InvariantInfo));
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to Point3D (X,Y,Z). Key name: {1} Section name: {2}", node?.InnerText, elementName, parentNode.Name), ex);
            }
        }

        /// <summary>
        /// Wraps the exceptions of the string overload, which throws raw parse or index exceptions.
        /// </summary>
        protected Point3D ReadPoint3D(string section, string key)
        {
            string data = ReadString(section, key);
            try
            {
                return ReadPoint3D(data);
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to Point3D (X,Y,Z). Key name: {1} Section name: {2}", data, key, section), ex);
            }
        }

        /// <summary>
        /// Unlike the other overloads this one doesn't wrap failures, so callers get
        /// FormatException or IndexOutOfRangeException directly.
        /// </summary>
        protected Point3D ReadPoint3D(string s)
        {
            string[] stringlist = s.Split(',');
            return new Point3D(
                Single.Parse(stringlist[0], NumberFormatInfo.InvariantInfo),
                Single.Parse(stringlist[1], NumberFormatInfo.InvariantInfo),
                Single.Parse(stringlist[2], NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// ParseExact needs a two-digit day and month and a four-digit year separated by hyphens,
        /// so a single-digit day without a leading zero fails.
        /// </summary>
        protected DateTime ReadDate(string section, string key)
        {
            string data = ReadString(section, key);

            try
            {
                return DateTime.ParseExact(data, "dd-MM-yyyy", new CultureInfo("en-GB"));
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not parse key value {0} to Date (format should be: dd-MM-yyyy). Key name: {1} Section name: {2}", data, key, section), ex);
            }
        }

        /// <summary>
        /// Environment variables such as %TEMP% are expanded before the existence check, and the
        /// expanded path is what gets returned.
        /// </summary>
        protected string ReadDirectory(string section, string key)
        {
            string outDir = ReadString(section, key);
            outDir = Environment.ExpandEnvironmentVariables(outDir);
            if (!Directory.Exists(outDir))
            {
                throw new ConfigException(string.Format("Specified directory '{0}' doesn't exist. Key name: {1} Section name: {2}", outDir, key, section));
            }
            return outDir;
        }


  
        protected string ReadFilename(string section, string key)
        {
            return ReadFilename(section, key, true);
        }

        /// <summary>
        /// With checkExits false the expanded path is returned whether or not the file exists.
        /// </summary>
        protected string ReadFilename(string section, string key, bool checkExits)
        {
            string filename = ReadString(section, key);
            filename = Environment.ExpandEnvironmentVariables(filename);
            if (!File.Exists(filename) & checkExits)
            {
                throw new ConfigException(string.Format("Specified filename '{0}' doesn't exist. Key name: {1} Section name: {2}", filename, key, section));
            }
            return filename;            
        }

        /// <summary>
        /// Only the exact, case-sensitive values "English" and "Japanese" are accepted; "English"
        /// maps to the invariant culture (empty name), not to a specific English region.
        /// </summary>
        protected CultureInfo ReadCulture(string section, string key)
        {
            string data = ReadString(section, key);

            switch (data)
            {
                case "English":
                    return new CultureInfo("");
                case "Japanese":
                    return new CultureInfo("ja-JP");
                default:
                    {
                        throw new ConfigException(string.Format("Invalid culture value '{0}'. Key name: {1} Section name: {2}", data, key, section));
                    }
            }
        }

        /// <summary>
        /// The integer is read as ARGB with alpha in the top byte: "0xFFFF0000" gives -65536,
        /// opaque red, while a decimal "255" leaves alpha at 0 and gives fully transparent blue.
        /// </summary>
        protected Color ReadColor(string section, string key)
        {
            int argbValue = ReadInt(section, key);
            return Color.FromArgb(argbValue);
        }

        /// <summary>
        /// Writes the entire document back to the path passed to LoadXml.
        /// </summary>
        protected void SaveConfigFile()
        {
            m_configFile.Save(m_filename);
        }

        /// <summary>
        /// Sets the element's text if the key exists, otherwise appends a new key element under the
        /// section; the file is saved after every call, so each write costs one full file save.
        /// </summary>
        protected void WriteString(string section, string key, string value)
        {
            try
            {
                XmlNode node = m_configFile.DocumentElement.SelectSingleNode(string.Format("./{0}/{1}", section, key));
                if (node != null)
                {
                    node.InnerText = value;
                }
                else
                {
                    // The section has to exist already: if it is missing, sectionNode is null and
                    // AppendChild fails, which ends in ConfigException; sections are never created
                    // here.
                    XmlNode sectionNode = m_configFile.DocumentElement.SelectSingleNode(string.Format("./{0}", section));
                    XmlNode newNode = m_configFile.CreateNode(XmlNodeType.Element, key, "");
                    newNode.InnerText = value;
                    sectionNode.AppendChild(newNode);
                }

                SaveConfigFile();
            }
            catch (Exception ex)
            {
                throw new ConfigException(string.Format("Can not write value '{0}' into key <{1}> in section <{2}> in Configutation file", value, key, section), ex);
            }
        }

        /// <summary>
        /// Written in invariant decimal, never with the "0x" prefix, so ReadInt reads it back
        /// unchanged.
        /// </summary>
        protected void WriteInt(string section, string key, int x)
        {
            WriteString(section, key, String.Format(NumberFormatInfo.InvariantInfo, "{0}", x));
        }

        /// <summary>
        /// Rounds to two decimals, e.g. 1.239f is stored as "1.24".
        /// </summary>
        protected void WriteFloat(string section, string key, float x)
        {
            WriteFloat(section, key, x, 2);
        }

        protected void WriteFloat(string section, string key, float x, int digitsNumber)
        {
            // For digitsNumber 3 the format becomes "{0:F3}", so 2.5f is stored as "2.500".
            string format = "{0:F" + digitsNumber.ToString() + "}";
            WriteString(section, key, string.Format(NumberFormatInfo.InvariantInfo, format, x));
        }

        protected void WriteShort(string section, string key, short x)
        {
            WriteString(section, key, String.Format(NumberFormatInfo.InvariantInfo, "{0}", x));
        }

        protected void WriteUShort(string section, string key, ushort x)
        {
            WriteString(section, key, String.Format(NumberFormatInfo.InvariantInfo, "{0}", x));
        }

        /// <summary>
        /// Two decimals with a space after the comma, e.g. (1.5, -2) becomes "1.50, -2.00", which
        /// ParsePoint reads back since spaces around numbers are allowed.
        /// </summary>
        protected void WritePoint(string section, string key, PointF p)
        {
            WriteString(section, key, String.Format(NumberFormatInfo.InvariantInfo, "{0:F2}, {1:F2}", p.X, p.Y));
        }

        /// <summary>
        /// Same order ReadRectangle expects; the spaces after the commas are accepted by
        /// Int32.Parse as leading white space.
        /// </summary>
        protected void WriteRectangle(string section, string key, Rectangle r)
        {
            WriteString(section, key, String.Format(NumberFormatInfo.InvariantInfo, "{0}, {1}, {2}, {3}", r.Left, r.Top, r.Width, r.Height));
        }
     }
}
