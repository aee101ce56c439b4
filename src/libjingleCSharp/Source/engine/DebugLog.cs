/*
 * Accumulates the raw XMPP bytes flowing in and out and splits them into tags and text runs for
 * debug formatting. Input and Output each append to their own static buffer, growing it when
 * needed, then pass it to DebugPrint. DebugPrint walks the complete tags, tracks indentation and
 * replaces the text that follows an auth tag naming a mechanism with a placeholder. Any incomplete
 * tag left at the end is moved to the front of the buffer and kept for the next call, so each
 * length field covers only unprocessed bytes. All state is static and shared by every caller.
 */
using System;

namespace libjingleCSharp.Source.engine
{
    public class DebugLog
    {
        /// <summary>
        /// 16384 bytes, the starting size of both buffers.
        /// </summary>
        public static int MAX_STANZA_SIZE = 1024 << 4;

        static int debug_input_len_ = 0;
        static int debug_output_len_ = 0;
        static int debug_input_alloc_ = MAX_STANZA_SIZE;
        static int debug_output_alloc_ = MAX_STANZA_SIZE;

        static byte[] debug_input_buf_ = new byte[debug_input_alloc_];
        static byte[] debug_output_buf_ = new byte[debug_output_alloc_];

        /// <summary>
        /// Shared by both directions; an auth tag sets it and the next text run clears it.
        /// </summary>
        static bool censor_password_ = false;

        public DebugLog()
        {
        }

        public static void Input(byte[] data, int len)
        {
            // Growth restarts from 4096 and doubles until the pending bytes fit. For example, with
            // 16000 bytes held and 1000 arriving, 17000 exceeds 16384, so the size steps through
            // 4096, 8192, 16384 and 32768.
            if (debug_input_len_ + len > debug_input_alloc_)
            {
                byte[] old_buf = debug_input_buf_;
                debug_input_alloc_ = 4096;
                while (debug_input_alloc_ < debug_input_len_ + len)
                {
                    debug_input_alloc_ *= 2;
                }
                debug_input_buf_ = new byte[debug_input_alloc_];
                // Only the held bytes are copied across; the new data is then appended after them.
                Array.Copy(old_buf, debug_input_buf_, debug_input_len_);
            }
            Array.Copy(
              data,
              0,
              debug_input_buf_,
              debug_input_len_,
              len);
            debug_input_len_ += len;

            // Passed by ref so that DebugPrint can shrink the length to the unconsumed tail.
            DebugPrint(debug_input_buf_, ref debug_input_len_, false);
        }

        public static void Output(byte[] data, int len)
        {
            // Applies the same growth rule as Input, to the output buffer.
            if (debug_output_len_ + len > debug_output_alloc_)
            {
                byte[] old_buf = debug_output_buf_;
                debug_output_alloc_ = 4096;
                while (debug_output_alloc_ < debug_output_len_ + len)
                {
                    debug_output_alloc_ *= 2;
                }
                debug_output_buf_ = new byte[debug_output_alloc_];
                Array.Copy(old_buf, debug_output_buf_, debug_output_len_);
            }
            Array.Copy(
              data,
              0,
              debug_output_buf_,
              debug_output_len_,
              len);
            debug_output_len_ += len;

            DebugPrint(debug_output_buf_, ref debug_output_len_, true);
        }

        static bool IsAuthTag(byte[] str, int start, int len)
        {
            // Requires the bytes <auth followed by a whitespace or control byte, so a tag like
            // <authors does not match; the whole tag must then contain the word mechanism.
            if ((str[start] == '<') &&
              (str[start + 1] == 'a') &&
              (str[start + 2] == 'u') &&
              (str[start + 3] == 't') &&
              (str[start + 4] == 'h') &&
              (str[start + 5] <= ' '))
            {
                string s = System.Text.Encoding.UTF8.GetString(str, start, len);
                if (s.Contains("mechanism"))
                    return true;
            }

            return false;
        }

        static void DebugPrint(byte[] buf, ref int plen, bool output)
        {
            try
            {
                int len = (int)plen;
                if (len > 0)
                {
                    DateTime cur = System.DateTime.Now;

                    bool outer = false;         // If the tag is non-empty
                    int start = 0;              // start of the tag
                    int tab = 3;                // indentation of tag
                    for (int i = 0; i < len; i++)
                    {
                        if (buf[i] == '>')
                        {
                            // Self-closing tags leave the indentation unchanged.
                            if ((i > 0) && (buf[i - 1] == '/'))
                            {         // '<blah/>'
                                outer = false;
                            }
                            else if (((start + 1) < len) && (buf[start + 1] == '/'))
                            {
                                outer = false;          // '</blah>'
                                // A closing tag outdents before its own line is built, so it lines
                                // up with its opening tag.
                                tab -= 2;
                            }
                            else
                            {
                                outer = true;           // '<blah attr="value">'
                            }
                            string s = System.Text.Encoding.UTF8.GetString(
                              buf,
                              start,
                              (int)((i + 1) - start));
                            int j = 0;
                            System.Text.StringBuilder removeAuthData = new
                              System.Text.StringBuilder();
                            // Appends tab minus one spaces, so the starting tab of 3 gives two
                            // spaces.
                            while (++j < tab)
                            {
                                removeAuthData.Append(" ");
                            }
                            removeAuthData.Append(s);

                            if (outer)
                            {
                                // An opening tag indents only the lines that come after it.
                                tab += 2;
                            }

                            if (IsAuthTag(buf, start, (int)((i + 1) - start)))
                            {
                                censor_password_ = true;
                            }

                            // All bytes up to and including this '>' are now consumed.
                            start = i + 1;
                        }
                        // A '<' with unconsumed bytes before it closes a text run, made of the
                        // bytes between the last '>' and this '<'.
                        if ((buf[i] == '<') && (start < i))
                        {
                            if (censor_password_)
                            {
                                int j = 0;
                                System.Text.StringBuilder removeAuthData =
                                  new
                                  System.Text.StringBuilder();
                                while (++j < tab)
                                {
                                    removeAuthData.Append(" ");
                                }
                                // The text after an auth tag is replaced rather than shown, and
                                // the flag clears so that later text appears normally.
                                removeAuthData.Append("## TEXT REMOVED ##");
                                censor_password_ = false;
                            }
                            else
                            {
                                int j = 0;
                                System.Text.StringBuilder removeAuthData = new
                                  System.Text.StringBuilder();
                                while (++j < tab)
                                {
                                    removeAuthData.Append(" ");
                                }
                                string s = System.Text.Encoding.UTF8.GetString(
                                  buf,
                                  start,
                                  (int)(i - start));
                                removeAuthData.Append(s);
                            }
                            // The text run is consumed, and start stays on the '<' so the tag that
                            // begins here is read next.
                            start = i;
                        }
                    }
                    // Moves the unconsumed tail to the front. For the 7 bytes <a>hi<b, start ends
                    // at 5, so <b is kept and plen becomes 2.
                    len -= start;
                    Array.Copy(buf, start, buf, 0, len);
                    plen = len;
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
