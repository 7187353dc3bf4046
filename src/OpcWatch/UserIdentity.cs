using Opc.UaFx;
using System;
using System.ComponentModel;

namespace OpcWatch
{
    /// <summary>
    /// The identity a project's session logs on with: anonymous while no user name is set,
    /// otherwise the user name and password.
    /// </summary>
    public class UserIdentity
    {
        string userName = String.Empty;
        string password = String.Empty;

        [
            DisplayName("User Name"),
            DefaultValue("")]
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        [
            DisplayName("Password"),
            DefaultValue(""),
            PasswordPropertyText(true)]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Builds the identity for a new client; the password is only used with a user name.
        /// </summary>
        public OpcUserIdentity CreateUserIdentity()
        {
            if (String.IsNullOrEmpty(userName))
            {
                return new OpcUserIdentity();
            }
            return new OpcUserIdentity(userName, password);
        }
    }
}
