/*
 * Static helpers for file paths. They resolve paths against an assembly's folder, join paths with
 * a fix for bare drive roots, and empty a folder. They also build and strip GUID-based unique
 * names and compare paths ignoring trailing separators and case.
 */
using System;
using System.IO;
using System.Reflection;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
    public static class PathHelper
    {
        public static readonly char[] Separators = 
        {
            Path.DirectorySeparatorChar, 
            Path.VolumeSeparatorChar, 
            Path.AltDirectorySeparatorChar 
        };
        
        /// <summary>
        /// A null assembly falls back to the entry assembly. If that is also null, Path.Combine
        /// with an empty parent returns the relative path unchanged.
        /// </summary>
        public static string Combine( Assembly assembly, string sRelativePath )
        {
            string sParentPath = string.Empty;

            if( assembly == null )
            {
                Assembly asmblyEntryAssembly = Assembly.GetEntryAssembly();
                if( asmblyEntryAssembly != null )
                {
                    sParentPath = Path.GetDirectoryName(asmblyEntryAssembly.Location);
                }
            }
            else
            {
                sParentPath = Path.GetDirectoryName( assembly.Location );
            }

            return Path.Combine( sParentPath, sRelativePath );
        }

        public static string Combine( string path1, string path2 )
        {
            
            // Example: "C:" and "temp" become "C:\temp", rather than the drive-relative "C:temp"
            // that Path.Combine alone would give.
            if( !Path.IsPathRooted( path2 )  && Path.IsPathRooted( path1 ) )
            {
                string rootPath1 = Path.GetPathRoot( path1 );
                
                if( rootPath1.EndsWith( Path.VolumeSeparatorChar.ToString(), StringComparison.InvariantCulture ) )
                {
                    path1 += Path.DirectorySeparatorChar;
                }
            }

            return Path.Combine( path1, path2 );
        }

        public static void ClearDirectory( string path )
        {
            try
            {
                // The path is resolved against the entry assembly's folder. A rooted path stays as
                // it is, because Path.Combine then drops the parent.
                path = Combine( (Assembly)null, path );
                string[] files = Directory.GetFiles( path );
                for( int i = 0; i < files.Length; i++ )
                {
                    // Each file's failure, and any failure for the whole folder, is swallowed. A
                    // locked file stays in place, a missing folder is ignored, and subfolders are
                    // not touched.
                    try
                    {
                        // GetFiles gives each name with the folder already in front.
                        File.Delete( files[i] );
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

		public static string ReplaceInvalidFileNameChars( string sToProcess, char cReplaceBy )
		{
			return TextWorker.ReplaceChars( sToProcess, Path.GetInvalidFileNameChars(), new char[]{cReplaceBy} );
		}

		public static string GenerateUniqueFilename( string sPrefix, string sPostfix )
		{
			return sPrefix + Guid.NewGuid().ToString("N") + sPostfix;
		}

		public static string RemoveUniqueIDFromFilename( string sFilename )
		{
			// Relies on every GUID in "N" format being 32 characters long, the same text
			// GenerateUniqueFilename inserts. Example: "log" followed by 32 hex digits returns
			// "log". Any postfix must already be removed, and a name shorter than 32 characters
			// throws.
			int length = Guid.NewGuid().ToString("N").Length;

			return sFilename.Substring(0, sFilename.Length - length);
		}

		public static bool Equals( string sPath1, string sPath2 )
		{
			// Trailing separators are trimmed before an ordinal, case-insensitive compare, so
			// "C:\Data\" equals "c:\data". A null argument throws.
			return string.Equals( sPath1.TrimEnd( Separators ), sPath2.TrimEnd( Separators ), StringComparison.OrdinalIgnoreCase );
		}
    }
}
