using Xunit;

namespace CYLEDEX.Tests
{
    public class ClientSessionTests : Sandbox
    {
        [Fact]
        public void OpenSessionWithoutIdentityIsABadConfiguration()
        {
            using (var client = new Client())
            {
                Assert.Equal(unchecked((int)0x8007064A), client.OpenSession("admin", "secret"));
            }
        }
    }
}
