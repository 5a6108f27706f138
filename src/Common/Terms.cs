using System;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Opens the user agreement, privacy policy and terms of service. The content service serves
    /// them under docs/ at the address of its API, so the host is taken from BaseIP.
    /// </summary>
    public class Terms
    {
        private static string _docUrl(string page)
        {
            return new Uri(BaseIP.FINDER).GetLeftPart(UriPartial.Authority) + "/docs/" + page;
        }

        public static void _showUserAgreement()
        {
            Application.OpenURL(_docUrl("agreement.html"));
        }

        public static void _showPrivatePolicy()
        {
            Application.OpenURL(_docUrl("privacy.html"));
        }

        public static void _showTermsService()
        {
            Application.OpenURL(_docUrl("terms.html"));
        }
    }
}
