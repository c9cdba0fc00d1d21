/*
 * Reads every PLC of a TIA Portal V15 project through Openness into device views, one per PLC.
 * Initialize starts a portal session without a user interface, OpenProject opens the project in
 * it, GetDevices walks the device tree and CloseProject releases both, so the calls must come in
 * that order; CloseProject may follow any of them. For each device item holding PlcSoftware,
 * GetDevices collects the tag-table tags first and then the global-DB members into one
 * CDeviceItemView. DB member addresses are not read from the project but worked out from each
 * block's exported Static section with a running bit offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OpennessInterface.TIAPortalUtilities;
using OpennessInterface.ViewModel;
using Siemens.Engineering;
using Siemens.Engineering.HW;
using Siemens.Engineering.HW.Features;
using Siemens.Engineering.SW;
using Siemens.Engineering.SW.Blocks;
using Siemens.Engineering.SW.Tags;

namespace OpennessInterface
{
    /// <summary>
    /// Reads the tags of every PLC in a V15 project: the tag tables' tags and the static members
    /// of the global DBs, the latter from each block's SimaticML export.
    /// </summary>
    [CExtractor(@"SOFTWARE\Siemens\Automation\_InstalledSW\TIAP15\Global", @"\PublicAPI\V15", ".ap15", "15.0", 1)]
    public class COpennessV15Extractor : IOpennessInterface
    {
        /// <summary>
        /// Passed on by AddBlocks: when true, each DB's exported XML is left in the temp folder
        /// after it has been read.
        /// </summary>
        private readonly bool m_bSaveTempFiles;
        private TiaPortal m_tiaPortal = null;
        private Project m_project = null;

        public COpennessV15Extractor(bool bSaveTempFiles)
        {
            m_bSaveTempFiles = bSaveTempFiles;
        }

        public bool Initialize()
        {
            try
            {
                m_tiaPortal = new TiaPortal(TiaPortalMode.WithoutUserInterface);
            }
            catch (Exception e)
            {
                // Any failure to start the portal is rethrown as CAPIInitializeException, and
                // CProgram maps that type to its own exit status.
                throw new CAPIInitializeException(e.Message, e);
            }
            return true;
        }

        public bool OpenProject(string strProjectPath)
        {
            try
            {
                // Needs Initialize first; otherwise m_tiaPortal is null, and the
                // NullReferenceException is reported as a CProjectOpenException.
                m_project = m_tiaPortal.Projects.Open(new FileInfo(strProjectPath));
            }
            catch (Exception e)
            {
                throw new CProjectOpenException(e.Message, e);
            }
            return true;
        }

        public void GetDevices(IList devices)
        {
            try
            {
                // Only items under a Device are searched; AddDeviceItems finds PLCs at any depth
                // below it, and the views are appended to the caller's list.
                foreach (Device device in m_project.Devices)
                {
                    AddDeviceItems(devices, device.DeviceItems);
                }
            }
            catch (Exception e)
            {
                throw new CTagExtractionException(e.Message, e);
            }
        }

        public void CloseProject()
        {
            // Null-safe throughout, so it can run after a failed Initialize or OpenProject; the
            // project is closed before the portal that owns it is disposed.
            m_project?.Close();
            m_project = null;
            m_tiaPortal?.Dispose();
            m_tiaPortal = null;
        }

        /// <summary>
        /// One device view per device item holding PLC software, at any depth.
        /// </summary>
        private void AddDeviceItems(IList devices, IEnumerable<DeviceItem> deviceItems)
        {
            foreach (DeviceItem deviceItem in deviceItems)
            {
                // Items without a software container, or whose software is not PLC software, give
                // null here and add no view, but their children are still searched.
                PlcSoftware software = deviceItem.GetService<SoftwareContainer>()?.Software as PlcSoftware;
                if (software != null)
                {
                    CDeviceItemView deviceView = new CDeviceItemView(deviceItem.Name);
                    AddTagTables(deviceView, software.TagTableGroup);
                    AddBlocks(deviceView, software.BlockGroup);
                    devices.Add(deviceView);
                }
                // Recursion comes after the Add, so a PLC's view precedes the views of any PLCs
                // nested below it.
                AddDeviceItems(devices, deviceItem.DeviceItems);
            }
        }

        private void AddTagTables(CDeviceItemView deviceView, PlcTagTableGroup group)
        {
            foreach (PlcTag tag in group.TagTables.SelectMany(table => table.Tags))
            {
                DATATYPE eType = DATATYPE.UNKNOWN;
                bool bAccess = false;
                // The map sets eType and bAccess from the type name; UNKNOWN and false are the
                // values used if it leaves them unset.
                CIABlockTagTypeMap.GetTypeAndAccessOfDataType(tag.DataTypeName, ref eType, ref bAccess);
                // Strips only a leading percent sign, e.g. "%I0.0" gives "I0.0"; an address
                // without one passes through unchanged.
                String strAddress = tag.LogicalAddress.StartsWith("%") ? tag.LogicalAddress.Substring(1) : tag.LogicalAddress;
                deviceView.Tags.Add(new CTagItemView(TIATagNameHelper.MakeSafeTagName(tag.Name), tag.DataTypeName, strAddress, eType, bAccess));
            }
            foreach (PlcTagTableGroup subGroup in group.Groups)
            {
                // Tables in sub-groups are read depth-first after the group's own tables.
                AddTagTables(deviceView, subGroup);
            }
        }

        /// <summary>
        /// Exports each global DB to a temporary file, reads its Static members and deletes the
        /// file unless temporary files are kept.
        /// </summary>
        private void AddBlocks(CDeviceItemView deviceView, PlcBlockGroup group)
        {
            foreach (GlobalDB block in group.Blocks.OfType<GlobalDB>())
            {
                // The file name is built from the safe device and block names, so it is the same
                // for the same block on every run.
                String strFile = Path.Combine(Path.GetTempPath(), TIATagNameHelper.MakeSafeTagName(deviceView.Name + "_" + block.Name) + ".xml");
                // File.Delete does nothing when the file is missing; the delete is needed because
                // Export refuses to overwrite an existing file.
                File.Delete(strFile);
                block.Export(new FileInfo(strFile), ExportOptions.WithDefaults);
                // First throws when the export has no Static section; the file is then left in
                // place, and GetDevices reports a CTagExtractionException.
                XElement staticSection = XDocument.Load(strFile).Descendants()
                    .First(element => element.Name.LocalName == "Section" && (String)element.Attribute("Name") == "Static");
                if (!m_bSaveTempFiles)
                {
                    File.Delete(strFile);
                }
                // Each DB's layout starts again at bit 0, and the offset is threaded by ref
                // through nested Structs.
                int nBitOffset = 0;
                AddMembers(deviceView, block.Number, TIATagNameHelper.MakeSafeTagName(block.Name), staticSection, ref nBitOffset);
            }
            foreach (PlcBlockGroup subGroup in group.Groups)
            {
                AddBlocks(deviceView, subGroup);
            }
        }

        /// <summary>
        /// Lays the members out as the standard block layout does: a Bool takes the next bit; any
        /// other member starts at the next byte, at the next even byte when it takes more than one
        /// byte; arrays and Structs start at the next even byte, and so does the member after a
        /// Struct.
        /// </summary>
        private static void AddMembers(CDeviceItemView deviceView, int nNumber, String strRoot, XElement parent, ref int nBitOffset)
        {
            foreach (XElement member in parent.Elements().Where(element => element.Name.LocalName == "Member"))
            {
                // Nested members get their parent's safe name as root, so a Struct's members are
                // named under the Struct.
                String strName = TIATagNameHelper.MakeSafeTagName(strRoot, (String)member.Attribute("Name"));
                String strDataType = (String)member.Attribute("Datatype");
                if (strDataType == "Struct")
                {
                    // A Struct takes no address itself: it only aligns the offset before and after
                    // its members, e.g. members ending at bit 17 leave the next member at bit 32.
                    nBitOffset = NextEvenByte(nBitOffset);
                    AddMembers(deviceView, nNumber, strName, member, ref nBitOffset);
                    nBitOffset = NextEvenByte(nBitOffset);
                    continue;
                }
                TIATypeConversionDef tType = CIABlockTagTypeMap.FindType(strDataType);
                bool bIsBool = tType.strMnemonic == "X";
                // Worked example: a Bool at bit 3 is addressed DBn.X0.3 (with "X" as its mnemonic)
                // and moves the offset to 4. A following type larger than a byte goes to
                // NextEvenByte(4) = 16, which is byte 2.
                if (tType.IsArray || (!bIsBool && tType.typeSize > 1))
                {
                    nBitOffset = NextEvenByte(nBitOffset);
                }
                else if (!bIsBool)
                {
                    // Rounds up to a byte boundary, e.g. bit 4 gives (4 + 7) / 8 * 8 = 8, which is
                    // byte 1.
                    nBitOffset = (nBitOffset + 7) / 8 * 8;
                }
                String strAddress = "DB" + nNumber + "." + tType.strMnemonic + (nBitOffset / 8);
                if (bIsBool)
                {
                    // Only a Bool gets a bit part, taken from the offset's low three bits.
                    strAddress += "." + (nBitOffset % 8);
                }
                if (tType.IsString)
                {
                    // Strings carry their declared length as a further part of the address.
                    strAddress += "." + tType.length;
                }
                foreach (TIAArrayDimension dimension in tType.Dimensions ?? Enumerable.Empty<TIAArrayDimension>())
                {
                    // Each dimension adds its element count, e.g. "0..9" adds "[10]".
                    strAddress += "[" + dimension.Count + "]";
                }
                // A scalar Bool takes one bit; everything else, Bool arrays included, takes
                // typeSize bytes as FindType reports it.
                nBitOffset += (bIsBool && !tType.IsArray) ? 1 : tType.typeSize * 8;
                deviceView.Tags.Add(new CTagItemView(strName, strDataType, strAddress, tType.melvilinType, tType.IsWritable));
            }
        }

        private static int NextEvenByte(int nBitOffset)
        {
            // Rounds up to a multiple of 16 bits, e.g. 1 to 16 gives 16 and 17 gives 32; an offset
            // that is already a multiple stays unchanged.
            return (nBitOffset + 15) / 16 * 16;
        }
    }
}
