using System.ComponentModel;

namespace OpcWatch
{
    /// <summary>
    /// The endpoint policy a project's client asks for; Level is shown with it in the policy text.
    /// </summary>
    public class SecurityPolicy
    {
        SecurityMode mode;
        SecurityAlgorithm algorithm;
        int level;

        public SecurityPolicy()
        {
            // A new project uses only secure endpoints (WatchProject.UseOnlySecureEndpoints), so
            // messages are signed and encrypted, with the algorithm left to the client.
            mode = SecurityMode.SignAndEncrypt;
            algorithm = SecurityAlgorithm.Auto;
        }

        [
            DisplayName("Mode"),
            DefaultValue(SecurityMode.SignAndEncrypt)]
        public SecurityMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        [
            DisplayName("Algorithm"),
            DefaultValue(SecurityAlgorithm.Auto)]
        public SecurityAlgorithm Algorithm
        {
            get { return algorithm; }
            set { algorithm = value; }
        }

        [
            DisplayName("Level"),
            DefaultValue(0)]
        public int Level
        {
            get { return level; }
            set { level = value; }
        }
    }
}
