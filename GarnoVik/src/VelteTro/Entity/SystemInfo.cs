/*
 * Collects hardware and operating-system descriptors as strings and writes them out as one XML
 * document. Each property fetches its value the first time it is read, from WmiHandler, or
 * SetupApiHandler for the processor, and keeps it in a backing field. toXml reads every property,
 * so its first call triggers all of the lookups. It builds a <system> element with one child per
 * value; toFile saves that document and toXmlString returns it as indented text.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using VelteTro.Handler;

namespace VelteTro.Entity
{
	public class SystemInfo
	{
		/// <summary>
		/// An empty string in a backing field means "not fetched yet". A lookup that returns an
		/// empty string is therefore repeated on the next read.
		/// </summary>
		private string _CDROMDriveName = "";
		private string _CDROMDriveCaption = "";
		private string _BiosSMBIOSBIOSVersion = "";
		private string _BiosSerialNumber = "";
		private string _ComputerSystemModel = "";
		private string _ComputerSystemTotalPhysicalMemory = "";
		private string _ComputerSystemProductIdentifyingNumber = "";
		private string _ComputerSystemProductName = "";
		private string _ComputerSystemProductUUID = "";
		private string _DiskDriveCaption = "";
		private string _DiskDriveModel = "";
		private string _DiskDriveSize = "";
		private string _OperatingSystemCaption = "";
		private string _PhysicalMemoryCapacity = "";
		private string _PhysicalMemoryDeviceLocator = "";
		private string _ProcessorName = "";

        /// <summary>
        /// Get CD-ROM Drive Name
        /// </summary>
        public string CDROMDrive_Name
        {
            get
            {
                // Same lazy pattern in every property: fetch only while the cached value is empty,
                // then return the cached value.
                if (_CDROMDriveName.Length == 0)
                { _CDROMDriveName = WmiHandler.CDROMDriveName; }
                return _CDROMDriveName;
            }
        }

        /// <summary>
        /// get CD-ROM caption
        /// </summary>
        public string CDROMDrive_Caption
        {
            get
            {
                if (_CDROMDriveCaption.Length == 0)
                { _CDROMDriveCaption = WmiHandler.CDROMDriveCaption; }
                return _CDROMDriveCaption;
            }
        }

        /// <summary>
        /// Get BIOS SMBIOS version
        /// </summary>
        public string BIOS_SMBIOSBIOSVersion
        {
            get
            {
                if (_BiosSMBIOSBIOSVersion.Length == 0)
                { _BiosSMBIOSBIOSVersion = WmiHandler.BiosSMBIOSBIOSVersion; }
                return _BiosSMBIOSBIOSVersion;
            }
        }

        /// <summary>
        /// Get BIOS serial number
        /// </summary>
        public string BIOS_SerialNumber
        {
            get
            {
                if (_BiosSerialNumber.Length == 0)
                { _BiosSerialNumber = WmiHandler.BiosSerialNumber; }
                return _BiosSerialNumber;
            }
        }

        /// <summary>
        /// Get computer system model
        /// </summary>
        public string ComputerSystem_Model
        {
            get
            {
                if (_ComputerSystemModel.Length == 0)
                { _ComputerSystemModel = WmiHandler.ComputerSystemModel; }
                return _ComputerSystemModel;
            }
        }

        /// <summary>
        /// Get computer system total physical memory size. Unit: byte
        /// </summary>
        public string ComputerSystem_TotalPhysicalMemory
        {
            get
            {
                // Kept as the text the handler returns, not parsed into a number.
                if (_ComputerSystemTotalPhysicalMemory.Length == 0)
                { _ComputerSystemTotalPhysicalMemory = WmiHandler.ComputerSystemTotalPhysicalMemory; }
                return _ComputerSystemTotalPhysicalMemory;
            }
        }

        /// <summary>
        /// Get computer system product IdentifyingNumber
        /// </summary>
        public string ComputerSystemProduct_IdentifyingNumber
        {
            get
            {
                if (_ComputerSystemProductIdentifyingNumber.Length == 0)
                { _ComputerSystemProductIdentifyingNumber = WmiHandler.ComputerSystemProductIdentifyingNumber; }
                return _ComputerSystemProductIdentifyingNumber;
            }
        }

        /// <summary>
        /// Get computer system product name
        /// </summary>
        public string ComputerSystemProduct_Name
        {
            get
            {
                if (_ComputerSystemProductName.Length == 0)
                { _ComputerSystemProductName = WmiHandler.ComputerSystemProductName; }
                return _ComputerSystemProductName;
            }
        }

        /// <summary>
        /// Hardware UUID string, cached the same way as the other WMI values.
        /// </summary>
        public string ComputerSystemProduct_UUID
        {
            get
            {
                if (_ComputerSystemProductUUID.Length == 0)
                { _ComputerSystemProductUUID = WmiHandler.ComputerSystemProductUUID; }
                return _ComputerSystemProductUUID;
            }
        }

        /// <summary>
        /// Get disk drive caption
        /// </summary>
        public string DiskDrive_Caption
        {
            get
            {
                if (_DiskDriveCaption.Length == 0)
                { _DiskDriveCaption = WmiHandler.DiskDriveCaption; }
                return _DiskDriveCaption;
            }
        }

        /// <summary>
        /// Get disk drive model
        /// </summary>
        public string DiskDrive_Model
        {
            get
            {
                if (_DiskDriveModel.Length == 0)
                { _DiskDriveModel = WmiHandler.DiskDriveModel; }
                return _DiskDriveModel;
            }
        }

        /// <summary>
        /// Get disk drive size. Unit: byte
        /// </summary>
        public string DiskDrive_Size
        {
            get
            {
                // Size in bytes as text; no unit conversion is done here.
                if (_DiskDriveSize.Length == 0)
                { _DiskDriveSize = WmiHandler.DiskDriveSize; }
                return _DiskDriveSize;
            }
        }

        /// <summary>
        /// Get operating system caption
        /// </summary>
        public string OperatingSystem_Caption
        {
            get
            {
                if (_OperatingSystemCaption.Length == 0)
                { _OperatingSystemCaption = WmiHandler.OperatingSystemCaption; }
                return _OperatingSystemCaption;
            }
        }

        /// <summary>
        /// Get physical memory capacity
        /// </summary>
        public string PhysicalMemory_Capacity
        {
            get
            {
                if (_PhysicalMemoryCapacity.Length == 0)
                { _PhysicalMemoryCapacity = WmiHandler.PhysicalMemoryCapacity; }
                return _PhysicalMemoryCapacity;
            }
        }

        /// <summary>
        /// Get physical memory device locator
        /// </summary>
        public string PhysicalMemory_DeviceLocator
        {
            get
            {
                if (_PhysicalMemoryDeviceLocator.Length == 0)
                { _PhysicalMemoryDeviceLocator = WmiHandler.PhysicalMemoryDeviceLocator; }
                return _PhysicalMemoryDeviceLocator;
            }
        }

        /// <summary>
        /// Get processr name
        /// </summary>
        public string Processor_Name
        {
            get
            {
                // The only value taken from SetupApiHandler instead of WmiHandler.
                if (_ProcessorName.Length == 0)
                { _ProcessorName = SetupApiHandler.ProcessorName(); }
                return _ProcessorName;
            }
        }

        /// <summary>
        /// Builds a fresh document, so every lookup still empty is retried, then writes it to
        /// filename. An existing file is overwritten.
        /// </summary>
        public void toFile(string filename)
        {
            XmlDocument xdoc = toXml();
            xdoc.Save(filename);
        }

        /// <summary>
        /// Returns the indented text, or an empty string if PrettyPrint hits an XmlException.
        /// </summary>
        public string toXmlString()
        {
            return PrettyPrint(toXml());
        }

        public XmlDocument toXml()
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            XmlElement root = xdoc.CreateElement("system");

            // Tag names are written exactly as given, so readers of this XML must match them as
            // they stand. For example, the BIOS values use the BIOSComputerSystem_ prefix rather
            // than the property names.
            root.AppendChild(addTagValue(xdoc, "BIOSComputerSystem_SMBIOSBIOSVersion", BIOS_SMBIOSBIOSVersion));
            root.AppendChild(addTagValue(xdoc, "BIOSComputerSystem_SerialNumber", BIOS_SerialNumber));
            root.AppendChild(addTagValue(xdoc, "ComputerSystem_Model", ComputerSystem_Model));
            root.AppendChild(addTagValue(xdoc, "ComputerSystem_TotalPhysicalMemory", ComputerSystem_TotalPhysicalMemory));
            root.AppendChild(addTagValue(xdoc, "ComputerSystemProduct_IdentifyingNumbe", ComputerSystemProduct_IdentifyingNumber));
            root.AppendChild(addTagValue(xdoc, "ComputerSystemProduct_Name", ComputerSystemProduct_Name));
            root.AppendChild(addTagValue(xdoc, "ComputerSystemProduct_UUID", ComputerSystemProduct_UUID));
            root.AppendChild(addTagValue(xdoc, "DiskDrive_Caption", DiskDrive_Caption));
            root.AppendChild(addTagValue(xdoc, "DiskDrive_Model", DiskDrive_Model));
            root.AppendChild(addTagValue(xdoc, "DiskDrive_Size", DiskDrive_Size));
            root.AppendChild(addTagValue(xdoc, "OperatingSystem_Caption", OperatingSystem_Caption));
            root.AppendChild(addTagValue(xdoc, "PhysicalMemory_Capacity", PhysicalMemory_Capacity));
            root.AppendChild(addTagValue(xdoc, "PhysicalMemory_DeviceLocator", PhysicalMemory_DeviceLocator));
            root.AppendChild(addTagValue(xdoc, "Processor_Name", Processor_Name));
            root.AppendChild(addTagValue(xdoc, "CDROMDriveName", CDROMDrive_Name));
            root.AppendChild(addTagValue(xdoc, "CDROMDriveCaption", CDROMDrive_Caption));

            // The root is attached only after all of its children are added, so it becomes the
            // document element with the full set of values.
            xdoc.AppendChild(root);
            return xdoc;
        }

        private XmlElement addTagValue(XmlDocument xdoc, string tag, string txt)
        {
            XmlElement node = xdoc.CreateElement(tag);
            // Leading and trailing whitespace is trimmed. The text node lets XmlDocument escape
            // characters such as < and &.
            node.AppendChild(xdoc.CreateTextNode(txt.Trim()));
            return node;
        }
 
        /// <summary>
        /// Pretty print a given XmlDocument (indented)
        /// </summary>
        /// <param name="xdoc">The XmlDocument object</param>
        /// <returns>The pretty-printed representation of the document</returns>
        private String PrettyPrint(XmlDocument xdoc)
        {
            string prettyPrintedXml = "";
           
            //save the xmldoc nodes into a stream in memory
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8); 
            try
            {
                //try setting a nice format to the nodes of the doc
                writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
      			// Indentation must be set before WriteContentTo, or the content comes out on one
      			// line.
      			writer.Formatting = Formatting.Indented;
                xdoc.WriteContentTo(writer);
                // Flushing pushes the buffered XML into the memory stream before it is read back.
                writer.Flush();
                stream.Flush();
            
                //go back to the begining of the stream, read all stream 
                stream.Position = 0;
                StreamReader sReader = new StreamReader(stream);
                prettyPrintedXml = sReader.ReadToEnd();
            }
            catch (XmlException) //on an xml error return an empty string
            {
            }
            //close both the streams
            stream.Close();
            // The writer is closed after the stream; the text has already been read into
            // prettyPrintedXml.
            writer.Close();

            return prettyPrintedXml;
        }
	}
}
