// Replacement of the OPC UA client SDK (stand-in, stubs/Opc.UaFx): who opens the session:
// anonymous, or a user name with its password.
namespace Opc.UaFx
{
    public class OpcUserIdentity
    {
        public OpcUserIdentity()
        {
        }

        public OpcUserIdentity(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        internal string UserName { get; }

        internal string Password { get; }
    }
}
