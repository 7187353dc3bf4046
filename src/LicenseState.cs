/*
 * Immutable record of a client profile, an expiry time and a key, built by Create<T> from the
 * metadata of the assembly that declares T.
 */
using System;
using System.Globalization;

internal struct LicenseState
{
    readonly ClientProfile _profile;
    readonly DateTime _expiry;
    readonly string _key;

    public LicenseState(ClientProfile profile, DateTime expiry, string key) {
        (_profile, _expiry, _key) = (profile, expiry, key);
    }

    public ClientProfile GetSubject() {
        return _profile;
    }

    public DateTime GetExpiry() {
        return _expiry;
    }

    public string GetKey() {
        return _key;
    }

    /// <summary>
    /// The expiry is the assembly timestamp, or the current local time when the metadata has none.
    /// A profile without a creation time gets one six months after the assembly timestamp, but only
    /// when that timestamp exists.
    /// </summary>
    public static LicenseState Create<T>(ClientProfile profile) {
        Guard.RequireNotNull( profile, $"{nameof( profile )}.Container()", false );

        var assembly = typeof(T).Assembly;
        var metadata = new AssemblyMetadata( assembly );
        var timestamp = metadata.GetTimestamp() ?? DateTime.Now;

        if( profile.GetCreatedAt() == null ) {
            if( metadata.GetTimestamp() != null )
                profile.SetCreatedAt( timestamp.AddMonths( 6 ) );
        }

        // When there is no version, the key becomes the product name followed by the build number.
        // If the build number is null, ?. yields null and the concatenation leaves just the
        // product name.
        var key = metadata.GetVersion();
        if( key == null ) {
            key = metadata.GetProductName() + metadata.GetBuildNumber()?.ToString( CultureInfo.InvariantCulture );
        }

        return new LicenseState( profile, timestamp, key );
    }
}
