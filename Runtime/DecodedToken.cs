/*
 * Holds the claims of a decoded token; serializers fill fields by name, so each field name matches
 * its payload key.
 */
using System;

namespace RaldaVio.SDK
{
    [Serializable]
    public class DecodedToken
    {
        public string nameid;
        public string unique_name;
        public string solanaWallet;
        public Int32 nbf;
        public Int32 exp;
        public Int32 iat;
    }
}
