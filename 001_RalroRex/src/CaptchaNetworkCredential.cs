/*
 * Extends NetworkCredential with three public string fields for a captcha token, a captcha value
 * and posted data; the constructor sets only the token and value, leaving mDataPosted null.
 */
using System;
using System.Net;

namespace RalroRex
{
    [CLSCompliant(true)]
    public class CaptchaNetworkCredential : NetworkCredential 
    {
        public string mCaptchaToken; 
        public string mCaptchaValue;
        public string mDataPosted; 

        public CaptchaNetworkCredential(string userName, string password,string sCaptchaToken,string sCaptchaValue) 
            : base(userName, password)
        {
            mCaptchaToken = sCaptchaToken;
            mCaptchaValue = sCaptchaValue;
        }
    }
}
