// Stand-in for the engineering system's Openness API (Siemens.Engineering.dll), which is installed
// with the PLC engineering suite and is not on these machines. It holds only the types and members
// the extractor calls. A "project" is a plain XML file of this stand-in's own (see Sample.ap15):
// devices, device items holding PLC software, tag tables (in groups too) with tags, and global DBs
// with their interface members. GlobalDB.Export writes the block as a SimaticML document.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.SW;
using Siemens.Engineering.SW.Blocks;
using Siemens.Engineering.SW.Tags;

namespace Siemens.Engineering
{
    public enum TiaPortalMode
    {
        WithUserInterface,
        WithoutUserInterface
    }

    [Flags]
    public enum ExportOptions
    {
        None = 0,
        WithDefaults = 1,
        WithReadOnly = 2
    }

    public class EngineeringException : Exception
    {
        public EngineeringException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public sealed class TiaPortal : IDisposable
    {
        /// <summary>
        /// The mode is ignored and no portal process is started, unlike Openness, where
        /// constructing TiaPortal starts a portal instance.
        /// </summary>
        public TiaPortal(TiaPortalMode mode)
        {
            Projects = new ProjectComposition();
        }

        public ProjectComposition Projects { get; private set; }

        public void Dispose()
        {
            Projects = null;
        }
    }

    public sealed class ProjectComposition
    {
        /// <summary>
        /// Reads the stub's own XML project format instead of a real project; a file that cannot be
        /// read becomes an EngineeringException.
        /// </summary>
        public Project Open(FileInfo path)
        {
            XElement root;
            try
            {
                root = XDocument.Load(path.FullName).Root;
            }
            catch (Exception e)
            {
                throw new EngineeringException("The project '" + path.FullName + "' could not be opened: " + e.Message, e);
            }
            return new Project { Devices = root.Elements("Device").Select(element => new Device(element)).ToList() };
        }
    }

    public sealed class Project
    {
        public IList<Device> Devices { get; internal set; }

        public void Close()
        {
            Devices = null;
        }
    }

    internal static class ProjectXml
    {
        public static string Name(XElement element)
        {
            return (string)element.Attribute("Name");
        }
    }
}

namespace Siemens.Engineering.HW
{
    public sealed class Device
    {
        internal Device(XElement element)
        {
            Name = ProjectXml.Name(element);
            DeviceItems = element.Elements("DeviceItem").Select(item => new DeviceItem(item)).ToList();
        }

        public string Name { get; private set; }

        public IList<DeviceItem> DeviceItems { get; private set; }
    }

    public sealed class DeviceItem
    {
        private readonly SoftwareContainer m_softwareContainer;

        internal DeviceItem(XElement element)
        {
            Name = ProjectXml.Name(element);
            DeviceItems = element.Elements("DeviceItem").Select(item => new DeviceItem(item)).ToList();
            XElement software = element.Element("PlcSoftware");
            if (software != null)
            {
                m_softwareContainer = new SoftwareContainer(new PlcSoftware(software));
            }
        }

        public string Name { get; private set; }

        public IList<DeviceItem> DeviceItems { get; private set; }

        /// <summary>
        /// Gives null when the item offers no such service.
        /// </summary>
        public T GetService<T>() where T : class
        {
            // The only service this stub ever offers is SoftwareContainer, and only on items that
            // hold PlcSoftware.
            return m_softwareContainer as T;
        }
    }
}

namespace Siemens.Engineering.HW.Features
{
    public sealed class SoftwareContainer
    {
        internal SoftwareContainer(object software)
        {
            Software = software;
        }

        public object Software { get; private set; }
    }
}

namespace Siemens.Engineering.SW
{
    public sealed class PlcSoftware
    {
        internal PlcSoftware(XElement element)
        {
            TagTableGroup = new PlcTagTableGroup(element);
            BlockGroup = new PlcBlockGroup(element);
        }

        public PlcTagTableGroup TagTableGroup { get; private set; }

        public PlcBlockGroup BlockGroup { get; private set; }
    }
}

namespace Siemens.Engineering.SW.Tags
{
    public class PlcTagTableGroup
    {
        internal PlcTagTableGroup(XElement element)
        {
            TagTables = element.Elements("TagTable").Select(table => new PlcTagTable(table)).ToList();
            Groups = element.Elements("TagTableGroup").Select(group => new PlcTagTableGroup(group)).ToList();
        }

        public IList<PlcTagTable> TagTables { get; private set; }

        public IList<PlcTagTableGroup> Groups { get; private set; }
    }

    public sealed class PlcTagTable
    {
        internal PlcTagTable(XElement element)
        {
            Name = ProjectXml.Name(element);
            Tags = element.Elements("Tag").Select(tag => new PlcTag
            {
                Name = ProjectXml.Name(tag),
                DataTypeName = (string)tag.Attribute("DataTypeName"),
                LogicalAddress = (string)tag.Attribute("LogicalAddress")
            }).ToList();
        }

        public string Name { get; private set; }

        public IList<PlcTag> Tags { get; private set; }
    }

    public sealed class PlcTag
    {
        public string Name { get; internal set; }

        public string DataTypeName { get; internal set; }

        public string LogicalAddress { get; internal set; }
    }
}

namespace Siemens.Engineering.SW.Blocks
{
    public class PlcBlockGroup
    {
        internal PlcBlockGroup(XElement element)
        {
            // Only GlobalDB elements become blocks in this stub, so a group never holds any other
            // kind of block.
            Blocks = element.Elements("GlobalDB").Select(block => (PlcBlock)new GlobalDB(block)).ToList();
            Groups = element.Elements("BlockGroup").Select(group => new PlcBlockGroup(group)).ToList();
        }

        public IList<PlcBlock> Blocks { get; private set; }

        public IList<PlcBlockGroup> Groups { get; private set; }
    }

    public abstract class PlcBlock
    {
        private static readonly XNamespace m_nsInterface = "http://www.siemens.com/automation/Openness/SW/Interface/v3";
        private readonly XElement m_element;

        internal PlcBlock(XElement element)
        {
            m_element = element;
            Name = ProjectXml.Name(element);
            // A block with no Number attribute gets 0 in this stub.
            Number = (int?)element.Attribute("Number") ?? 0;
        }

        public string Name { get; private set; }

        public int Number { get; private set; }

        /// <summary>
        /// Writes the block as a SimaticML document; like the engineering system, it refuses to
        /// overwrite a file.
        /// </summary>
        public void Export(FileInfo path, ExportOptions exportOptions)
        {
            if (path.Exists)
            {
                throw new EngineeringException("The file '" + path.FullName + "' already exists.");
            }
            // The export holds only the members' names, data types and nesting, plus the block's
            // name, number and language; the real SimaticML export carries more.
            XElement block = new XElement("SW.Blocks." + GetType().Name, new XAttribute("ID", "0"),
                new XElement("AttributeList",
                    new XElement("Interface",
                        new XElement(m_nsInterface + "Sections",
                            new XElement(m_nsInterface + "Section", new XAttribute("Name", "Static"), ToMembers(m_element)))),
                    new XElement("Name", Name),
                    new XElement("Number", Number),
                    new XElement("ProgrammingLanguage", "DB")));
            new XDocument(new XElement("Document", new XElement("Engineering", new XAttribute("version", "V15")), block)).Save(path.FullName);
        }

        private static IEnumerable<XElement> ToMembers(XElement parent)
        {
            return parent.Elements("Member").Select(member => new XElement(m_nsInterface + "Member",
                new XAttribute("Name", ProjectXml.Name(member)),
                new XAttribute("Datatype", (string)member.Attribute("Datatype")),
                ToMembers(member)));
        }
    }

    public sealed class GlobalDB : PlcBlock
    {
        internal GlobalDB(XElement element) : base(element)
        {
        }
    }
}
