using System;
using System.Text;
using System.Net;

namespace RalroRex
{
    public class CaptchaFilter
    {
        public static WebResponse GetResponse(WebRequest request)
        {
            WebResponse response = null;
            try
            {
                response = request.GetResponse();
            }
            catch (WebException e)
            {
                if (WebExceptionStatus.ProtocolError == e.Status)
                {
                    HttpWebResponse webResponse = e.Response as HttpWebResponse;
                    if (webResponse != null && HttpStatusCode.Forbidden == webResponse.StatusCode)
                    {

                        int iExpected = 4096;
                        byte[] ba = new byte[iExpected];
                       // iExpected now holds the byte count Read returned, so only those bytes are
                       // decoded.
                       iExpected = e.Response.GetResponseStream().Read(ba, 0, iExpected);
                        ASCIIEncoding enc = new ASCIIEncoding();

                        string debug = enc.GetString(ba, 0, iExpected);
                        // The decoded body becomes the exception message, so the caller can show
                        // the check.
                        if (debug.IndexOf("Error=CaptchaRequired")>=0)
                        {
                            Exception ee = new Exception(debug);
                            throw ee;
                        }


                    }
                }


                // Other failures, including forbidden replies without the marker, are rethrown to
                // the caller.
                throw e;


            }

            return response;

        }



    }
}
