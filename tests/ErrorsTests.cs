/*
 * Checks how Errors turns exceptions, membership creation statuses and SQL errors into HRESULTs,
 * and which codes count as success. Parse throws and catches each exception so that the exception
 * carries a stack trace. Sql builds a SqlException through reflection, and Resolve feeds it to
 * ResolveSQLException.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Web.Security;
using Xunit;

namespace CYLEDEX.Tests
{
    public class ErrorsTests
    {
        /// <summary>
        /// Callers map exceptions they caught, which carry a stack trace.
        /// </summary>
        static int Parse(Exception Exc)
        {
            // Throwing fills in the stack trace. GetCurrentMethod passes this helper as the method
            // in which the error was caught.
            try { throw Exc; }
            catch (Exception Caught) { return Errors.ParseException(Caught, MethodBase.GetCurrentMethod()); }
        }

        static int Membership(MembershipCreateStatus Status)
        {
            // The exception carries the status, which is all that Errors maps here.
            return Parse(new MembershipCreateUserException(Status));
        }

        /// <summary>
        /// A fault whose detail is an application HRESULT, as the server sends them.
        /// </summary>
        class ServerFault : FaultException
        {
            /// <summary>
            /// HResult holds the server's code, which ParseException hands back unchanged.
            /// </summary>
            public ServerFault(int iHResult) : base("server fault") { HResult = iHResult; }
        }

        /// <summary>
        /// SqlException has no public constructor; this builds one the way the provider does.
        /// </summary>
        static SqlException Sql(int iNumber, byte bState, byte bClass)
        {
            const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Instance;
            // Takes the non-public SqlError constructor with the most parameters, then fills each
            // argument with its type's default: zero for value types, null for the rest.
            ConstructorInfo ErrorCtor = typeof(SqlError).GetConstructors(Internal).OrderByDescending(c => c.GetParameters().Length).First();
            object[] Args = ErrorCtor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            // This relies on that constructor taking number, state and class first and the message
            // fifth.
            Args[0] = iNumber;
            Args[1] = bState;
            Args[2] = bClass;
            Args[4] = "error";
            // Passing true lets Activator call SqlErrorCollection's non-public constructor.
            var Collection = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            // Adds the single error through the collection's internal Add method.
            typeof(SqlErrorCollection).GetMethod("Add", Internal).Invoke(Collection, new[] { ErrorCtor.Invoke(Args) });
            MethodInfo Create = typeof(SqlException).GetMethod("CreateException", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(SqlErrorCollection), typeof(string) }, null);
            // The static non-public CreateException overload, taking the collection and a string,
            // builds the exception.
            return (SqlException)Create.Invoke(null, new object[] { Collection, "11.0" });
        }

        static int Resolve(int iNumber, byte bState = 1, byte bClass = 16)
        {
            // Null is passed as ResolveSQLException's second argument.
            return Errors.ResolveSQLException(Sql(iNumber, bState, bClass), null);
        }

        [Fact]
        public void ExceptionsMapToTheirCodes()
        {
            Assert.Equal(unchecked((int)0x800701E7), Parse(new UriFormatException()));
            // The same E_BADCONFIG that OpenSession returns in ClientTests when no server identity
            // is configured.
            Assert.Equal(unchecked((int)0x8007064A), Parse(new ConfigurationErrorsException("missing")));

            // Each of the four security failures becomes 0x80070005, the code ClientTests calls
            // E_ACCESSDENIED.
            Assert.Equal(unchecked((int)0x80070005), Parse(new MessageSecurityException("denied")));
            Assert.Equal(unchecked((int)0x80070005), Parse(new SecurityTokenValidationException()));
            Assert.Equal(unchecked((int)0x80070005), Parse(new SecurityAccessDeniedException()));
            Assert.Equal(unchecked((int)0x80070005), Parse(new SecurityNegotiationException()));

            // Timeouts, a busy server and faulted or aborted channels all share 0x800705B4.
            Assert.Equal(unchecked((int)0x800705B4), Parse(new TimeoutException()));
            Assert.Equal(unchecked((int)0x800705B4), Parse(new ServerTooBusyException()));
            Assert.Equal(unchecked((int)0x800705B4), Parse(new CommunicationObjectFaultedException()));
            Assert.Equal(unchecked((int)0x800705B4), Parse(new CommunicationObjectAbortedException()));

            // A fault keeps the server's code; other communication failures share one.
            Assert.Equal(unchecked((int)0x8007078B), Parse(new ServerFault(unchecked((int)0x8007078B))));
            Assert.Equal(unchecked((int)0x8000401D), Parse(new CommunicationException()));
            // A SocketException falls into the general communication group, the same as a plain
            // CommunicationException.
            Assert.Equal(unchecked((int)0x8000401D), Parse(new SocketException(10061)));

            // Anything else keeps the HRESULT it carries.
            Assert.Equal(unchecked((int)0x80131509), Parse(new InvalidOperationException()));
        }

        [Fact]
        public void MembershipCreateStatusesMapToTheirCodes()
        {
            // Only a bad user name, a bad password, a duplicate user name and a provider error get
            // codes of their own. Problems with the question, answer or email all become
            // E_INVALIDARG.
            Assert.Equal(unchecked((int)0x80070525), Membership(MembershipCreateStatus.InvalidUserName));
            Assert.Equal(unchecked((int)0x8007052C), Membership(MembershipCreateStatus.InvalidPassword));
            Assert.Equal(unchecked((int)0x80070057), Membership(MembershipCreateStatus.InvalidQuestion));
            Assert.Equal(unchecked((int)0x80070057), Membership(MembershipCreateStatus.InvalidAnswer));
            Assert.Equal(unchecked((int)0x80070057), Membership(MembershipCreateStatus.InvalidEmail));
            Assert.Equal(unchecked((int)0x80070057), Membership(MembershipCreateStatus.DuplicateEmail));
            Assert.Equal(unchecked((int)0x80070524), Membership(MembershipCreateStatus.DuplicateUserName));
            Assert.Equal(unchecked((int)0x8007054F), Membership(MembershipCreateStatus.ProviderError));
        }

        [Fact]
        public void OnlyZeroAndOneSucceed()
        {
            // Succeeded accepts exactly 0 and 1, and HasFailed is true for 2 as well as for a
            // negative code, so 2 counts as a failure here even though it is not negative.
            Assert.True(Errors.Succeeded(0));
            Assert.True(Errors.Succeeded(1));
            Assert.True(Errors.HasFailed(2));
            Assert.True(Errors.HasFailed(unchecked((int)0x80004005)));

            Errors.DPException.TestError(0);
            Errors.DPException.TestError(1);
            // TestError returns quietly for 0 and 1. For any other code it throws a DPException
            // whose HRESULT is that code.
            var Thrown = Assert.Throws<Errors.DPException>(() => Errors.DPException.TestError(2));
            Assert.Equal(2, Thrown.HRESULT);
        }

        [Fact]
        public void SqlErrorsMapByNumberAndCustomErrorsByClassAndState()
        {
            // Only the number varies in this group; state and class keep the defaults 1 and 16.
            Assert.Equal(unchecked((int)0x80070005), Resolve(229));
            Assert.Equal(unchecked((int)0x80070005), Resolve(18456));
            Assert.Equal(unchecked((int)0x80070002), Resolve(4060));
            Assert.Equal(unchecked((int)0x80070002), Resolve(11001));
            Assert.Equal(unchecked((int)0x80070050), Resolve(2627));
            Assert.Equal(unchecked((int)0x8007064F), Resolve(547));

            // For number 50000, state 6 gives 0x800700B7 with class 11 but 0x800710D9 with class
            // 16, and class 14 gives 0x800700B7 even at state 1, so both state and class take part
            // in the choice.
            Assert.Equal(unchecked((int)0x800700B7), Resolve(50000, 6, 11));
            Assert.Equal(unchecked((int)0x80070005), Resolve(50000, 13, 11));
            Assert.Equal(unchecked((int)0x80070055), Resolve(50000, 23, 11));
            Assert.Equal(unchecked((int)0x800700B7), Resolve(50000, 1, 14));
            Assert.Equal(unchecked((int)0x800710D9), Resolve(50000, 6, 16));
        }
    }
}
