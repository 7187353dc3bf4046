/*
 * Records a build timestamp, a build number and an optional build id on an assembly, parsing the
 * timestamp from a compact string.
 */
using System;
using System.CodeDom.Compiler;
using System.Globalization;

namespace System.Reflection
{
    /// <summary>
    /// At most one instance per assembly; other targets do not accept it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    internal sealed class AssemblyBuildInfoAttribute : Attribute
    {
        #region Private Fields...

        readonly DateTime buildDate;
        readonly int buildNumber;
        readonly String buildId;

        #endregion

        #region Constructors...

        public AssemblyBuildInfoAttribute(String buildDate, int buildNumber)
        {
            // The string must be exactly twelve digits: two-digit year, month, day, hour, minute
            // and second; any other form throws FormatException. With no zone in the text, the
            // result has an unspecified kind.
            this.buildDate = DateTime.ParseExact(buildDate, "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            this.buildNumber = buildNumber;
        }

        public AssemblyBuildInfoAttribute(String buildDate, int buildNumber, String buildId)
            : this(buildDate, buildNumber)
        {
            // Set only by this overload; the two-argument constructor leaves BuildId null.
            this.buildId = buildId;
        }

        #endregion

        #region Public Properties...

        public DateTime BuildDate
        {
            get { return buildDate; }
        }

        public int BuildNumber
        {
            get { return buildNumber; }
        }

        public String BuildId
        {
            get { return buildId; }
        }

        #endregion
    }
}
