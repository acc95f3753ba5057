namespace CYLEDEX
{
    using System;

    /// <summary>
    /// Contains methods related to parameter verification.
    /// </summary>
    public static class Parameters
    {
        /// <summary>
        /// Verifies that provided GUID value is in a formatted GUID string.
        /// </summary>
        /// <param name="szGuid">Reference to GUID string for verification and normalization.</param>
        /// <returns>0 if provided string represents a formatted GUID, -2147024809 (E_INVALIDARG) otherwise.</returns>
        public static int VerifyGuid(ref string szGuid)
        {
            // On success szGuid is rewritten in lowercase hyphenated form. For example,
            // "{0F8FAD5B-D9CB-469F-A165-70867728950E}" becomes
            // "0f8fad5b-d9cb-469f-a165-70867728950e". On failure it is left unchanged.
            try
            {
                Guid guidParam = new Guid(szGuid);
                szGuid = guidParam.ToString();
                return ErrorCodes.S_SUCCESS;
            }
            catch { }

            // Null and unparseable input both end here.
            return ErrorCodes.E_INVALIDARG;
        }

        /// <summary>
        /// Verifies that provided string is not equal to null and not an empty string.
        /// </summary>
        /// <param name="szValue">Reference to string for verification.</param>
        /// <returns>0 if provided string meets the criteria, -2147024809 (E_INVALIDARG) otherwise.</returns>
        public static int VerifyStringValue(string szValue)
        {
            // Whitespace-only strings pass. Only null and length zero are rejected.
            if (szValue == null)
                return ErrorCodes.E_INVALIDARG;

            if (szValue.Length == 0)
                return ErrorCodes.E_INVALIDARG;

            return ErrorCodes.S_SUCCESS;
        }
    }
}
