/*
 * Calls WebRequest.GetResponse and returns a successful response as is; when it fails with a 403
 * reply whose body contains "Error=CaptchaRequired", that reply is turned into a plain Exception
 * whose message is the body text. Every other WebException is rethrown as the same exception
 * object.
 */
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

                        // At most 4096 bytes of the body are examined, so a marker that appears
                        // later in a longer body goes unnoticed.
                        int iExpected = 4096;
                        byte[] ba = new byte[iExpected];
                       // Read until the body ends or the buffer is full; iExpected then holds the byte
                       // count read, so only those bytes are decoded.
                       System.IO.Stream stream = e.Response.GetResponseStream();
                       int iRead;
                       iExpected = 0;
                       while (iExpected < ba.Length && (iRead = stream.Read(ba, iExpected, ba.Length - iExpected)) > 0)
                           iExpected += iRead;
                        ASCIIEncoding enc = new ASCIIEncoding();

                        // ASCII decoding maps any byte above 127 to '?', which does not affect the
                        // search for the ASCII marker.
                        string debug = enc.GetString(ba, 0, iExpected);
                        if (debug.IndexOf("Error=CaptchaRequired")>=0)
                        {
                            Exception ee = new Exception(debug);
                            // The new exception hides the reply, so it is closed here.
                            webResponse.Close();
                            throw ee;
                        }


                    }
                }


                // Reached for non-protocol failures, for replies that are not HTTP or not 403, and
                // for 403 bodies without the marker.
                throw e;


            }

            return response;

        }



    }
}
