/*
 * Decides whether a LicenseManager's feature map satisfies a fixed list of key/value requirements,
 * reporting Success or FeatureMismatch. Each requirement key must be present among the features,
 * and a null expected value accepts any value. Other values are compared recursively: dictionaries
 * key by key, arrays by finding each expected item somewhere in the actual array, and scalars by
 * converting the actual value to the expected value's type code before calling Equals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

internal sealed class LicenseRequirement : LicenseExceptionFactory
{
    readonly (string, object)[] _requirements;

    public LicenseRequirement(ExceptionFactory factory, params (string, object)[] requirements)
        : base( factory ) {
        _requirements = requirements;
    }

    /// <summary>
    /// An empty requirement list always passes; otherwise All stops at the first requirement that
    /// fails.
    /// </summary>
    public override ValidationOutcome GetStatus(LicenseManager seed) {
        if ( 
            ( _requirements.Length <= 0 ) ||
            _requirements.All( f => Matches(seed, f) ) )
            return ValidationOutcome.Success;
        return ValidationOutcome.FeatureMismatch;
    }

    static bool Matches(LicenseManager seed, (string Key, object Value) expected) {
        if ( seed.GetFeatures().TryGetValue( expected.Key, out var actual ) ) {
            if ( expected.Value == null )
                return true;
            return Matches(actual, expected.Value);
        }
        return false;
    }

    /// <summary>
    /// Example: actual [1, 2, 3] against expected [3, 1] matches, because each expected item is
    /// found somewhere in the actual array, while expected [4] does not. An empty expected array or
    /// dictionary returns false, since r keeps its initial false.
    /// </summary>
    static bool Matches(object actual, object expected) {
        var r = false;
        // When actual is a dictionary but expected is not, control falls through to the array and
        // scalar checks.
        if ( actual is IReadOnlyDictionary<string, object> actualMap )
            if ( expected is IReadOnlyDictionary<string, object> expectedMap ) {
                foreach ( var pair in expectedMap ) {
                    if ( actualMap.TryGetValue( pair.Key, out var value ) )
                        r = Matches(value, pair.Value);
                    else
                        r = false;
                    if ( !r )
                        break;
                }
                return r;
            }
        if ( ( actual is object[] actualItems ) &&
              ( expected is object[] expectedItems ) ) {
            for ( var j = 0; j < expectedItems.Length; j++ ) {
                r = false;
                for ( var i = 0; i < actualItems.Length; i++ ) {
                    r = Matches(actualItems[i], expectedItems[j]);
                    if ( r )
                        break;
                }
                if ( !r ) return r;                    
            }
            return r;
        }
        // The expected value's type code drives the conversion. For example, the actual string "5"
        // against the expected int 5 converts to 5 and matches. An expected value whose type code
        // is Object never matches, and a null on either side gives false. Convert.ChangeType
        // throws when the actual value cannot be converted.
        if( ( actual != null ) && ( expected != null ) ) {
            var typeCode = Type.GetTypeCode(expected.GetType());
            if( typeCode != TypeCode.Object ) {
                actual = Convert.ChangeType( actual, typeCode, CultureInfo.InvariantCulture );
                r = object.Equals( actual, expected );
            }
        }
        return r;
    }
}
