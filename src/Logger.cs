using System;
using System.IO;
using System.Text;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys
{
	/// <summary>
	/// Summary description for Logger.
	/// </summary>
	public class Logger : ILogger
	{
		#region Members

		//------------------------------------------------------
		// Наименование приложения, которое пишет в лог.
		private string m_sApplicationName;

		//------------------------------------------------------
		// Минимальная степень детализации логгирования.
		// Все сообщения с низшим уровнем степени детализации
		// логгирования будут отброшены.
		private LogInfoLevel	m_MinLoggingLevel;

		//------------------------------------------------------
		// Путь к директории с файлами журнала.
		private string m_sLogPath;

		//------------------------------------------------------
		// Имя файла для журнала.
		private string m_sFileName;

		//------------------------------------------------------
		// Maximum size of logfile in Bytes 
		private int m_nMaxSizeB = -1; 

		//------------------------------------------------------
		// Minimum size of logfile in Bytes 
		private int m_nMinSizeB = 102400; // 100 Kb

		#endregion

		#region Constructors

		/// <summary>
		/// Directory creation is attempted here once; a failure is ignored and then surfaces as
		/// writes that are silently lost.
		/// </summary>
		public Logger(
			string ApplicationName, 
			string path, 
			string file)
		{
			m_sApplicationName = ApplicationName;

			m_sLogPath = path;
			m_sFileName = file;

			// Делаем папку лога
			try
			{
				string sDirectory = Path.GetDirectoryName(FullName);
				if (false == Directory.Exists(sDirectory))
				{
					Directory.CreateDirectory(sDirectory);
				}
			}
			catch (Exception)
			{
				// ignored
			}
		}

		#endregion

		#region Properties

		public string FilePath
		{
			get
			{
				return m_sLogPath;
			}
		}

		public string FileName
		{
			get
			{
				return m_sFileName;
			}
		}

		public string FullName
		{
			get
			{
				// With no path set, the file name is resolved against the current directory.
				if (FilePath != null && FilePath != string.Empty)
				{
					return FilePath + Path.DirectorySeparatorChar + FileName;
				}
				else
				{
					return FileName;
				}
			}
		}

		public LogInfoLevel MinLoggingLevel
		{
			get
			{
				return m_MinLoggingLevel;
			}
			set
			{
				m_MinLoggingLevel = value;
			}
		}

		#endregion

		#region ILogger methods

		public void Write(string Message, LogInfoLevel Level, string UnitName)
		{
		        WriteToFile(Message, Level, UnitName);
		}

		public void Write(string Message, LogInfoLevel Level)
		{
		        WriteToFile(Message, Level, string.Empty);
		}

		public void Write(string Message)
		{
		        WriteToFile(Message, default(LogInfoLevel), string.Empty);
		}

		#endregion

		#region Private methods

		private void WriteToFile(
			string Message, 
			LogInfoLevel Level, 
			string UnitName)
		{
			if (Message == null || Message.Length == 0)
			{
				return;
			}

			// Messages below the threshold are dropped; Write(string) uses the enum default level.
			if (Level < MinLoggingLevel)
			{
				return;
			}

            if (UnitName == null)
            {
                UnitName = string.Empty;
            }
            else
            {
                UnitName = UnitName.Replace("\n", " ");
            }
		    // Continuation lines are indented so that one entry still reads as a single record.
		    Message  = Message.Replace("\n", "\n\t");
		    FileStream fIS = null;
		    StreamWriter wIS = null;
		    try
		    {
                // открыл файл
                fIS = File.Open(FullName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                // создал поток записи
                wIS = new StreamWriter(fIS, Encoding.Unicode);
                // составил строку сообщения
                string Str = DateTime.Now + "; " + m_sApplicationName + "; " + UnitName + "; " + Level + "; " + Message;
                // записал в файл строку сообщения
                wIS.WriteLine(Str);
                wIS.Flush();
                
                // получаю размер файла
                long len = fIS.Length;
                // закрытие потоков
                wIS.Close();
                fIS.Close();

                // The size check only runs once SetMaxLogfileSize has been called, because the
                // default of -1 switches it off.
                if (m_nMaxSizeB > 0)
                {
                    // The file is cut back to the minimum size, e.g. to 100 KB once it grows past
                    // a 1 MB limit.
                    if (len > m_nMaxSizeB && len > m_nMinSizeB)
                    {
                        // Truncate logfile to n kByte
                        TruncateLogfile(m_nMinSizeB / 1024);
                    }
                }
            }
            catch (Exception)
            {
                if (wIS != null)
                {
                    wIS.Close();
                }
                if (fIS != null)
                {
                    fIS.Close();
                }
            }
		}


		/// <summary>
		/// Example: 150 KB gives 153600 bytes; 153600 - 102400 is below 102400, so the minimum
		/// becomes 15360 bytes.
		/// </summary>
		public void SetMaxLogfileSize(int nMaxSizeKb)
		{
			m_nMaxSizeB = nMaxSizeKb * 1024;
			if (m_nMaxSizeB - 1024 * 100 < m_nMinSizeB)
			{
				m_nMinSizeB = Convert.ToInt32(m_nMaxSizeB * 0.1);
			}
		}

		//----------------------------------------------------------
		// Обрезка лога по размеру
		public void TruncateLogfile(
			int nSizeKb)
		{
				
			// nSizeKb is the number of trailing kilobytes to keep.
			int nMaxSizeB = nSizeKb * 1024;
	            
			string sFileName = FullName;
			if (!File.Exists(sFileName)) 
			{
				return;
			}

			string sTempFileName = null;
			// file access objects initialized by NULLs:
			FileStream fIS = null;
			StreamReader rIS = null;
			FileStream fOS = null;
			StreamWriter wOS = null;

			try
			{
				// Create temporary file
				sTempFileName = Path.GetTempFileName();

				// Create a new empty temporary file
				fOS = File.Open(sTempFileName, FileMode.Create, FileAccess.Write, FileShare.None);
				wOS = new StreamWriter(fOS, Encoding.Unicode);

				// Now we read data from the log file and write it to the
				// temporary file.
				// First read last nMaxSizeB

				if (0 == nMaxSizeB)
				{
					if (File.Exists(sFileName))
					{
						// File.Create empties the log; its stream is closed so later writes can open the file.
						File.Create(sFileName).Close();
					}

					// The temporary file is closed, so the finally block can delete it.
					wOS.Close();
					return;
				}

				fIS = File.Open(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				if (fIS.Length <= nMaxSizeB)
				{
					fIS.Close();
					wOS.Close();
					return;
				}

				// The seek counts bytes, so an odd offset can land in the middle of a UTF-16
				// character and garble the first one kept.
				fIS.Seek(fIS.Length - nMaxSizeB, SeekOrigin.Begin);
				rIS = new StreamReader(fIS, Encoding.Unicode);

				wOS.Write(rIS.ReadToEnd()); 
				rIS.Close();
				wOS.Close();
				fIS.Close();
				fOS.Close();

				// Delete and then Move is not atomic; a failure between the two leaves no log file
				// behind.
				File.Delete(sFileName);
				File.Move(sTempFileName, sFileName);

			}

			catch 
			{
				if (null != rIS)
				{
					rIS.Close();
				}

				if (null != wOS)
				{
					wOS.Close();
				}

				if (null != fIS)
				{
					fIS.Close();
				}

				if (null != fOS)
				{
					fOS.Close();
				}
			}
			finally
			{
				// Runs on every path, so after the move it has nothing left to remove.
				if (sTempFileName != null)
                {
                    File.Delete(sTempFileName);
                }
            }				
		}
		#endregion
        #region Property members
        /// <summary>
        /// A process-wide logger slot that this class never sets itself.
        /// </summary>
        public static ILogger LoggerInstance { get; set; }
        #endregion
    }
}
