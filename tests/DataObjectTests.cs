/*
 * Checks the data objects a script fills before passing them to the client. Storage data can be
 * set from text or Base64, with its size and hash kept in step. IDs are read and written as
 * strings, EnumRange's End is inclusive, Enumerated indexers return null when out of range, and
 * timestamps travel as longs.
 */
using System;
using System.Text;
using Xunit;

namespace CYLEDEX.Tests
{
    /// <summary>
    /// The data objects a script builds and passes to the client.
    /// </summary>
    public class DataObjectTests
    {
        /// <summary>
        /// The code returned for text that does not parse.
        /// </summary>
        const int E_INVALIDARG = unchecked((int)0x80070057);

        [Fact]
        public void StorageDataFromTextStoresUtf8AndHashesUtf16()
        {
            var Data = new UserStorageData("Profile", Guid.NewGuid());
            // The data starts as 40 bytes, which shows that SetDataString replaces the array and
            // DataSize instead of writing into the old array.
            Data.Data = new byte[40];

            // "Grüße, Welt" is 11 characters but 13 UTF-8 bytes, because ü and ß take two bytes
            // each.
            Assert.Equal(0, Data.SetDataString("Grüße, Welt"));
            Assert.Equal("Grüße, Welt", Data.GetDataString());
            Assert.Equal(Encoding.UTF8.GetBytes("Grüße, Welt"), Data.Data);
            Assert.Equal(13, Data.DataSize);
            // Base64 of the little-endian CRC-32 of the text's UTF-16 bytes, computed outside.
            Assert.Equal("KCxnBA==", Data.Hash);
        }

        [Fact]
        public void StorageDataFromBase64KeepsItsSizeAndRefusesBadText()
        {
            var Data = new GroupStorageData("Settings", Guid.NewGuid());

            // The Base64 text decodes to the 7 UTF-8 bytes of "Grüße", so it reads back as the
            // same Base64 text and as that string.
            Assert.Equal(0, Data.SetDataBase64("R3LDvMOfZQ=="));
            Assert.Equal("R3LDvMOfZQ==", Data.GetDataBase64());
            Assert.Equal("Grüße", Data.GetDataString());
            Assert.Equal(7, Data.DataSize);
            Assert.Equal("gZGR4w==", Data.Hash);

            // Invalid Base64 returns E_INVALIDARG and leaves the data, its Base64 form and
            // DataSize as they were.
            Assert.Equal(E_INVALIDARG, Data.SetDataBase64("not base64!"));
            Assert.Equal("R3LDvMOfZQ==", Data.GetDataBase64());
            Assert.Equal(7, Data.DataSize);
        }

        [Fact]
        public void IDsAsStrings()
        {
            var WSID = new WorkstationID();
            // SetStringID accepts a GUID without braces, and GetStringID returns it in lower case
            // inside braces.
            Assert.Equal(0, WSID.SetStringID("0F8FAD5B-D9CB-469F-A165-70867728950E"));
            Assert.Equal("{0f8fad5b-d9cb-469f-a165-70867728950e}", WSID.GetStringID());

            Assert.Equal(E_INVALIDARG, WSID.SetStringID("not a guid"));
            // The failed parse also reset ID to Guid.Empty, even though it held a valid GUID a
            // moment before.
            Assert.Equal(Guid.Empty, WSID.ID);
        }

        [Fact]
        public void StorageDataIDCopyKeepsNameAndOwner()
        {
            var Original = new GroupStorageDataID("Settings", Guid.NewGuid());
            var Copy = new GroupStorageDataID(Original);
            Assert.Equal("Settings", Copy.Name);
            Assert.Equal(Original.ID, Copy.ID);
        }

        [Fact]
        public void EnumRangeEndIsInclusive()
        {
            var Range = new EnumRange(10, 5);
            // Start 10 with Length 5 covers positions 10 through 14, so End is Start + Length - 1.
            Assert.Equal(14, Range.End);
            Range.End = 20;
            // Setting End recomputes Length: 20 - 10 + 1 = 11.
            Assert.Equal(11, Range.Length);
            // An End below Start moves Start down and keeps the old Start as the end.
            Range.End = 4;
            Assert.Equal(4, Range.Start);
            // The range is now 4 through 10: 10 - 4 + 1 = 7.
            Assert.Equal(7, Range.Length);
            // With a Length of 0, End reports 0 rather than Start - 1 = 9.
            Assert.Equal(0, new EnumRange(10, 0).End);
        }

        [Fact]
        public void EnumeratedIndexersGiveNullPastEitherEnd()
        {
            var Groups = new EnumeratedGroups();
            var First = new Group { Name = "Sales" };
            Groups.List.Add(First);
            Assert.Same(First, Groups[0]);
            // An index below zero or at Count returns null instead of throwing.
            Assert.Null(Groups[-1]);
            Assert.Null(Groups[1]);

            var IDs = new EnumeratedIDs();
            // An empty list returns null even at index 0.
            Assert.Null(IDs[0]);
        }

        [Fact]
        public void TimestampsRoundTripAsLongs()
        {
            var When = new DateTime(2026, 12, 13, 8, 30, 15, DateTimeKind.Utc);
            var Statuses = new WorkstationStatuses { LastConnected = When };
            var LockInfo = new WorkstationLockInfo { LastChanged = When };
            var Data = new WorkstationStorageData { LastUpdated = When };

            // Each getter returns a long that DateTime.FromBinary turns back into the time that
            // was set, for all three object types.
            Assert.Equal(When, DateTime.FromBinary(Statuses.GetLastConnected()));
            Assert.Equal(When, DateTime.FromBinary(LockInfo.GetLastChanged()));
            Assert.Equal(When, DateTime.FromBinary(Data.GetLastUpdated()));
        }
    }
}
