using UnityEngine;

namespace Common
{
    /// <summary>
    /// 收集一些基础的ip接口
    /// </summary>
    public class BaseIP
    {
        public BaseIP()
        {
        }

        /// <summary>
        /// Service endpoints for the find, listen and books lists. SHEET_DATA and SEARCH end in an
        /// open query parameter, so the caller appends the id or search text, which must be
        /// URL-encoded.
        /// </summary>
        // The service's address: the AUDIO_API_HOST setting, else the service's own host.
        private static readonly string HOST = (System.Environment.GetEnvironmentVariable("AUDIO_API_HOST") ?? "http://api.audio-host.example").TrimEnd('/');

        internal static readonly string FINDER = HOST + "/Publicapi/getFindData?package=test.test.test";
        internal static readonly string LISTEN = HOST + "/Publicapi/getListenData?package=test.test.test";
        internal static readonly string SHEET_DATA = HOST + "/Publicapi/getSongSheetData?package=test.test.test&id=";
        internal static readonly string SEARCH = HOST + "/Publicapi/search?package=test.test.test&search=";
        internal static readonly string PBOOK = HOST + "/Publicapi/getBooks?package=test.test.test";
    }
}
