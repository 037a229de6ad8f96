/*
 * Formats exceptions and their chains of inner exceptions as text, writes them to trace output and
 * shows them to the user. SendException traces first, then shows the full text in a MessageForm
 * captioned with a resource string. The full and short text methods both go through
 * GetExceptionText, so they give the same result. GetFullExceptionStackText builds a separate
 * format that includes each level's source and stack trace.
 */
using System;
using Quest.Compare.General.SysInterfaces;
using System.ServiceModel;
using Quest.Compare.General.Sys.Properties;

namespace Quest.Compare.General.Sys
{
    public class ErrorSystem
    {
        /// <summary>
        /// Read once from resources when the class is first used, so a later change of UI culture
        /// does not alter it.
        /// </summary>
        public static readonly string CommonData_ExceptionCore_Error = Resources.Base_ErrorText;

        public static void TraceException( Exception e )
        {
            // A null exception writes nothing. Only the first inner exception is traced; deeper
            // levels are left out.
            if( e != null )
            {
                System.Diagnostics.Trace.WriteLine( "==Exception==" );

                System.Diagnostics.Trace.TraceError( e.Message );
                System.Diagnostics.Trace.TraceError( e.Source );
                System.Diagnostics.Trace.TraceError( e.StackTrace );

                if (e.InnerException != null)
                {
                    System.Diagnostics.Trace.WriteLine("==Inner Exception==");
                    System.Diagnostics.Trace.TraceError(e.InnerException.Message);
                    System.Diagnostics.Trace.TraceError(e.InnerException.Source);
                    System.Diagnostics.Trace.TraceError(e.InnerException.StackTrace);
                }
            }
        }

        public static void SendException( Exception e )
        {
            TraceException(e);
            MessageForm.Show(GetFullExceptionText(e), CommonData_ExceptionCore_Error);
        }

        public static string GetFullExceptionText( Exception e )
        {
            return GetFullExceptionText( e, false );
        }

        public static string GetFullExceptionText( Exception e, bool bNoInnerExceptions )
        {
            return GetExceptionText( e, bNoInnerExceptions );
        }

        /// <summary>
        /// The outer message comes first. Each level then gets a header formatted from a resource
        /// with the level number and exception type, followed by its message and call stack. A null
        /// exception throws at e.Message.
        /// </summary>
        private static string GetExceptionText(Exception e, bool bNoInnerExceptions)
        {
            int level = 0;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append(e.Message);

            sb.Append("\r\n");

            // Show all the InnerExceptions
            if (!bNoInnerExceptions && e.InnerException != null)
            {
                Exception tempEx = e;

                // The loop starts at e itself, so the outer message appears twice: once at the top
                // and again as level 1. Example: an exception with one inner exception gives the
                // outer message, then level 1 for the outer exception, then level 2 for the inner
                // one.
                do
                {
                    level++;

                    sb.AppendFormat(Quest.Compare.General.Sys.Properties.Resources.ErrSys_LevelXInnerException, level, tempEx.GetType());

                    sb.Append(tempEx.Message);

                    sb.Append("\r\n" +
                        "Call Stack:\r\n" +
                        tempEx.StackTrace + "\r\n");
                    sb.Append("\r\n");
                    
                    tempEx = tempEx.InnerException;

                } while (tempEx != null);
            }

            return sb.ToString();
        }

        public static string GetFullExceptionStackText( Exception e )
        {
            // Unlike GetExceptionText, this includes Source, leaves out null stack traces, and
            // always walks every inner level with no option to stop.
            string sText = e.Message + "\r\n" + e.Source + "\r\n";
            if( e.StackTrace != null )
            {
                sText += e.StackTrace + "\r\n";
            }

            if( e.InnerException != null )
            {
                Exception ei = e.InnerException;

                do
                {
                    sText += ei.Message + "\r\n" + ei.Source + "\r\n";
                    if (ei.StackTrace != null)
                    {
                        sText += ei.StackTrace + "\r\n";
                    }
                    
                    ei = ei.InnerException;

                } while( ei != null );
            }

            return sText;
        }

        public static string GetShortExceptionText( Exception e )
        {
            return GetShortExceptionText( e, false );
        }

        /// <summary>
        /// Gives the same result as GetFullExceptionText called with the same flag.
        /// </summary>
        public static string GetShortExceptionText( Exception e, bool bNoInnerExceptions )
        {
            return GetExceptionText( e, bNoInnerExceptions );
        }
    }
}
