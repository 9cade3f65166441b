/*
 * Process-wide static holder for the resource version and server-supplied URLs, each null until
 * something assigns it.
 */
using System;
using brivovio;
using UnityEngine;

namespace Caltenex.WebNetwork
{
    [Serializable]
    public class GlobalData
    {
        /// <summary>
        /// Downloader copies this into SaveData under res_version only after every bundle and the
        /// manifest were written.
        /// </summary>
        public static string res_version = null;
        public static string url = null;
        public static string res_url = null;
        public static string banner_url = null;
        public static string notice_url = null;
        public static string agreement_url = null;
        public static string settlement_url = null;
        public static string legally_url = null;
		public static string helptop_url = null;
		public static string howtoplay_url = null;
        public static string supporttop_url = null;
        public static string preinquiry_url = null;
		public static string q_and_a_url = null;
        public static string policy_url = null;
        public static string license_url = null;
        public static string inquiry_url = null;
        public static string twitter_url = null;
    }
}
