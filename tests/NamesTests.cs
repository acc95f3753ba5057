/*
 * Checks Account.Parsers' split of account names, the Parameters checks on GUID text and strings,
 * and the machine name Machine.GetMachineName builds.
 */
using System;
using Xunit;

namespace CYLEDEX.Tests
{
    public class NamesTests
    {
        [Fact]
        public void AccountNamesSplitIntoUserAndDomain()
        {
            Assert.Equal("bob", Account.Parsers.GetUserName(@"CORP\bob"));
            Assert.Equal("CORP", Account.Parsers.GetDomainName(@"CORP\bob"));
            Assert.Equal("bob", Account.Parsers.GetUserName("bob@corp.example"));
            Assert.Equal("corp.example", Account.Parsers.GetDomainName("bob@corp.example"));
            Assert.Equal("bob", Account.Parsers.GetUserName("bob"));
            Assert.Null(Account.Parsers.GetDomainName("bob"));
        }

        [Fact]
        public void ParametersAreVerified()
        {
            string szGuid = "{0F8FAD5B-D9CB-469F-A165-70867728950E}";
            Assert.Equal(0, Parameters.VerifyGuid(ref szGuid));
            // VerifyGuid rewrites a valid GUID through ref into lower case without braces, and
            // leaves invalid text as it was.
            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", szGuid);
            string szBad = "workstation01";
            Assert.Equal(unchecked((int)0x80070057), Parameters.VerifyGuid(ref szBad));
            Assert.Equal("workstation01", szBad);

            Assert.Equal(unchecked((int)0x80070057), Parameters.VerifyStringValue(null));
            Assert.Equal(unchecked((int)0x80070057), Parameters.VerifyStringValue(""));
            // Null and empty strings are refused, but a single space passes, so whitespace is not
            // trimmed.
            Assert.Equal(0, Parameters.VerifyStringValue(" "));
        }

        [Fact]
        public void MachineNameIsDomainAndHost()
        {
            // The expected value is built from Environment, so this test holds on any host.
            Assert.Equal(Environment.UserDomainName + @"\" + Environment.MachineName, Machine.GetMachineName());
        }
    }
}
