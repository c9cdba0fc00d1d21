/*
 * Writes a small project file in XML, runs Main on it, and reads the resulting JSON back with
 * DataContractJsonSerializer as a list of CDeviceItemView. The standalone test checks each tag of
 * the first PLC: its safe name, address, type name, mapped type number and writability. Those
 * values show how the members of the global DB are laid out by offset. Other tests cover a missing
 * project and whether the temporary block export file is kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using OpennessInterface.ViewModel;
using Xunit;

namespace OpennessInterface.Tests
{
    /// <summary>
    /// A project file in the Openness stand-in's XML form, and the JSON the program makes of it.
    /// </summary>
    public static class CProject
    {
        /// <summary>
        /// Two devices: one PLC nested two DeviceItems deep with a tag table, a tag table group and
        /// a global DB, and a second PLC with a single tag.
        /// </summary>
        public const string Xml = @"<Project>
  <Device Name='Station A'>
    <DeviceItem Name='Rack'>
      <DeviceItem Name='PLC_A'>
        <PlcSoftware>
          <TagTable Name='Default'><Tag Name='Motor On' DataTypeName='Bool' LogicalAddress='%Q0.0' /></TagTable>
          <TagTableGroup Name='G'><TagTable Name='T'><Tag Name='Level' DataTypeName='Real' LogicalAddress='%MD4' /></TagTable></TagTableGroup>
          <BlockGroup Name='B'>
            <GlobalDB Name='Data' Number='3'>
              <Member Name='a' Datatype='Bool' /><Member Name='b' Datatype='Bool' /><Member Name='c' Datatype='Bool' />
              <Member Name='lr' Datatype='LReal' /><Member Name='i' Datatype='Int' />
              <Member Name='s' Datatype='String[10]' /><Member Name='arr' Datatype='Array[1..3] of Int' />
              <Member Name='by' Datatype='Byte' />
              <Member Name='st' Datatype='Struct'><Member Name='x' Datatype='Bool' /><Member Name='y' Datatype='Int' /></Member>
              <Member Name='after' Datatype='Bool' /><Member Name='u' Datatype='MyUdt' />
            </GlobalDB>
          </BlockGroup>
        </PlcSoftware>
      </DeviceItem>
    </DeviceItem>
  </Device>
  <Device Name='Station B'>
    <DeviceItem Name='PLC_B'>
      <PlcSoftware><TagTable Name='Default'><Tag Name='Count' DataTypeName='Int' LogicalAddress='%MW2' /></TagTable></PlcSoftware>
    </DeviceItem>
  </Device>
</Project>";

        public static string Write()
        {
            string strFile = Path.Combine(Path.GetTempPath(), "exporter-test.ap15");
            File.WriteAllText(strFile, Xml);
            return strFile;
        }

        public static List<CDeviceItemView> Parse(string strJson)
        {
            using (MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strJson)))
            {
                return (List<CDeviceItemView>)new DataContractJsonSerializer(typeof(List<CDeviceItemView>)).ReadObject(stream);
            }
        }
    }

    public class COpennessV15ExtractorTests
    {
        /// <summary>
        /// Block export file for PLC_A's DB Data; the tests use its presence to tell whether
        /// temporary files were kept.
        /// </summary>
        private static readonly string m_strTempExport = Path.Combine(Path.GetTempPath(), "PLC_A_Data.xml");

        [Fact]
        public void StandaloneExportOfTwoPlcs()
        {
            string strOut = Path.Combine(Path.GetTempPath(), "exporter-test.json");
            int nExit = CRunner.Run(out string strOutput, CProject.Write(), "-standalone", "-readable:" + strOut);
            // strOutput is passed as the failure message so the printed log appears when the exit
            // code is not 0.
            Assert.True(nExit == 0, strOutput);
            Assert.EndsWith("STATUS_COMPLETE_SUCCESS: Export complete.", strOutput.Trim());
            // Without -savetempfiles the block export must be gone after the run.
            Assert.False(File.Exists(m_strTempExport));

            List<CDeviceItemView> devices = CProject.Parse(File.ReadAllText(strOut));
            Assert.Equal(new[] { "PLC_A", "PLC_B" }, devices.Select(device => device.Name));
            // Offsets trace as follows: three Bools share byte 0; the LReal starts at the next
            // even byte, 2, and takes 8, so Int is at 10; String[10] takes 12 bytes from 12, so
            // the array starts at 24 and its three Ints end at 30; the Byte at 30 leaves 31, so
            // the Struct starts at even byte 32 with y at 34; the Bool after it is at 36, and the
            // unknown type at 38.
            string[] expected =
            {
                "Motor_On Q0.0 Bool 1 True", "Level MD4 Real 8 True",
                "Data.a DB3.X0.0 Bool 1 True", "Data.b DB3.X0.1 Bool 1 True", "Data.c DB3.X0.2 Bool 1 True",
                "Data.lr DB3.DOUBLE2 LReal 9 True", "Data.i DB3.INT10 Int 4 True",
                "Data.s DB3.STRING12.10 String[10] 0 True", "Data.arr DB3.INT24[3] Array[1..3] of Int 24 True",
                "Data.by DB3.BYTE30 Byte 3 True", "Data.st.x DB3.X32.0 Bool 1 True", "Data.st.y DB3.INT34 Int 4 True",
                "Data.after DB3.X36.0 Bool 1 True", "Data.u DB3.Unknown38 MyUdt -1 False"
            };
            Assert.Equal(expected, devices[0].Tags.Select(tag => $"{tag.Name} {tag.Address} {tag.DataType} {tag.MelvilinDataType} {tag.IsWritable}"));
            // Station B's PLC has one tag, and its address drops the % sign just as the first
            // PLC's addresses do.
            Assert.Equal("MW2", devices[1].Tags.Single().Address);
        }

        [Fact]
        public void MissingProjectFails()
        {
            // An empty -readable: falls back to out.json; the project path does not exist, so Main
            // returns Project_Open_Failed.
            int nExit = CRunner.Run(out string strOutput, Path.Combine(Path.GetTempPath(), "no-such-project.ap15"), "-standalone", "-readable:");
            Assert.Equal((int)eExtractorStatus.Project_Open_Failed, nExit);
            Assert.Contains("STATUS_COMPLETE_ERROR: The project", strOutput);
        }

        [Fact]
        public void SaveTempFilesKeepsBlockExport()
        {
            // Deleting first ensures that the file found afterwards comes from this run.
            File.Delete(m_strTempExport);
            Assert.Equal(0, CRunner.Run(out string strOutput, CProject.Write(), "-standalone", "-readable:", "-savetempfiles"));
            Assert.Contains("<Member Name=\"lr\" Datatype=\"LReal\" />", File.ReadAllText(m_strTempExport));
            // A second run without the switch removes the file the first run kept.
            Assert.Equal(0, CRunner.Run(out strOutput, CProject.Write(), "-standalone", "-readable:"));
            Assert.False(File.Exists(m_strTempExport));
        }
    }
}
