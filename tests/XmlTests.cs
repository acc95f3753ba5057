/*
 * Round-trips data through the XML layer. Group settings keep their types across Serialize and
 * Deserialize. Client data exported by XML.ClientData imports back with its groups, items and meta
 * data. Free commands go in as nodes or as escaped text. XML.Utils writes indented or single-line
 * XML that reads back. These tests use no registry, so the class does not derive from Sandbox.
 */
using System;
using System.Collections.Generic;
using CYLEDEX.AppSettings;
using Xunit;

namespace CYLEDEX.Tests
{
    public class XmlTests
    {
        [Fact]
        public void GroupSettingsSerializeAndComeBack()
        {
            // The int is expected to be written as REG_DWORD in hexadecimal, 255 as 0xFF. The
            // string with markup characters is expected inside a CDATA section, so it stays
            // unescaped.
            var Settings = new List<GroupSetting>
            {
                new GroupSetting { Name = "Timeout", Value = 255 },
                new GroupSetting { Name = "Banner", Value = "Welcome <back> & more" },
            };
            string szXml = new EnumeratedGroupSettingsSerialized(Settings).Serialize();
            Assert.Contains("<Type>REG_DWORD</Type>", szXml);
            Assert.Contains("0xFF", szXml);
            Assert.Contains("<![CDATA[Welcome <back> & more]]>", szXml);

            List<GroupSetting> Back = EnumeratedGroupSettingsSerialized.Deserialize(szXml).GroupSettings;
            Assert.Equal(2, Back.Count);
            Assert.Equal("Timeout", Back[0].Name);
            // IsType<int> checks that REG_DWORD brings back an int, not just the digits.
            Assert.Equal(255, Assert.IsType<int>(Back[0].Value));
            Assert.Equal("Banner", Back[1].Name);
            Assert.Equal("Welcome <back> & more", Assert.IsType<string>(Back[1].Value));

            string szUnknown = szXml.Replace("REG_DWORD", "REG_BINARY");
            var Refused = Assert.Throws<InvalidOperationException>(() => EnumeratedGroupSettingsSerialized.Deserialize(szUnknown));
            // A type name the deserializer refuses surfaces as an InvalidOperationException whose
            // inner DPException carries the HRESULT.
            Assert.Equal(unchecked((int)0x80070057), Assert.IsType<Errors.DPException>(Refused.InnerException).HRESULT);
        }

        static Data.ClientData SampleClientData()
        {
            // Builds one group holding one item, plus four meta data entries. The item is keyed by
            // its name in Group.Items.
            var Data = new Data.ClientData();
            var Group = new Data.GroupData("Printers");
            Group.Add("Name", "Printers");
            Group.Add("Type", "Shared");
            var Item = new Data.ItemData();
            Item.Add("Name", "Laser");
            Item.Add("Path", @"\\server\laser");
            Group.Items.Add("Laser", Item);
            Data.Groups.Add("Printers", Group);
            Data.MetaData.Add("Version", "1.1");
            Data.MetaData.Add("Client", "WS01");
            Data.MetaData.Add("SID", "S-1-5-21-1");
            Data.MetaData.Add("Time", "2026-12-13T08:30:00");
            return Data;
        }

        [Fact]
        public void ClientDataExportsXmlThatImportsBack()
        {
            string szXml = new XML.ClientData(SampleClientData()).Export();

            var Imported = new XML.ClientData();
            // Import returns 0 on success and fills Data with the parsed client data.
            Assert.Equal(0, Imported.Import(szXml));
            Data.ClientData Back = Imported.Data;
            Data.GroupData Group = Back.Groups["Printers"];
            Assert.Equal("Shared", Group["Type"]);
            Assert.Equal(@"\\server\laser", Group.Items["Laser"]["Path"]);
            // The meta data stands after the groups in the XML, and still comes back.
            Assert.Equal(4, Back.MetaData.Count);
            Assert.Equal("WS01", Back.MetaData["Client"]);
            Assert.Equal("2026-12-13T08:30:00", Back.MetaData["Time"]);

            // Truncated XML makes Import return an error code instead of throwing.
            Assert.Equal(unchecked((int)0x8000FFFF), Imported.Import("<WgClient_Data><Items>"));
        }

        [Fact]
        public void FreeCommandGoesInAsNodesWhenItIsXml()
        {
            var Data = new Data.ClientData();
            Data.Commands.Add("Command", "<Install Package=\"Office\" />");
            // A command that parses as XML is placed under Commands as elements, as they stand.
            Assert.Contains("<Commands><Install Package=\"Office\" /></Commands>", new XML.ClientData(Data).Xml);

            Data.Commands["Command"] = "reboot <now";
            // Text that is not XML goes into a Command element, with < escaped as &lt;.
            Assert.Contains("<Commands><Command>reboot &lt;now</Command></Commands>", new XML.ClientData(Data).Xml);
        }

        [Fact]
        public void UtilsSerializeAndDeserialize()
        {
            var Range = new EnumRange(10, 5);
            string szIndented = XML.Utils.Serialize(Range);
            string szLight = XML.Utils.SerializeLight(Range);
            Assert.StartsWith("<EnumRange>", szIndented);
            Assert.Contains("\n", szIndented);
            Assert.DoesNotContain("\n", szLight);

            // The test expects End 14 from EnumRange(10, 5), the last of five values starting at
            // 10. Both formats must read back alike.
            Assert.Equal(14, XML.Utils.Deserialize<EnumRange>(szIndented).End);
            Assert.Equal(14, XML.Utils.Deserialize<EnumRange>(szLight).End);
            // Malformed input gives null rather than an exception.
            Assert.Null(XML.Utils.Deserialize<EnumRange>("<EnumRange><Start>"));
        }
    }
}
