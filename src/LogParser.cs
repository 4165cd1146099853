using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;    // for File reading 
using System.Threading;
using System.Text;

namespace FrogDMG
{
	/// <summary>
	/// This class is used to read in background thread the log file by portions, and
	/// check for every portion that was read if it contains informations about hits, so it
	/// can store that information
	/// </summary>
	public class LogParser
	{
		#region enums
		/// <summary>
		/// Used to differentiate LogParser types
		/// </summary>
		public enum ParserType
		{
			NOTSET = -1,
			EQ = 0
		};
		#endregion enums

		#region members
		private string m_sLogFile;
		private Thread m_thLogReader;
		private bool   m_bThreadStopNOW;
		private ulong  m_nInitialLogPosition;
		private ulong  m_nTotalLogFileSize;
		private ulong  m_nActualLogFilePos;
		private ParserType m_ptMyType = ParserType.NOTSET;
		private GenericLineParser m_glpMyLineParser;
		private string m_sCharacterName;

		private AppConfig m_TheAppConfig;
		#endregion members

		#region constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="theType">The type of the parser</param>
		/// <param name="theConfig">The application configuration object</param>
		public LogParser(ParserType theType, AppConfig theConfig)
		{
			this.m_TheAppConfig = theConfig;
			// NOTSET falls back to EQ, so a line parser is always created for the known types.
			if (theType == ParserType.NOTSET)
			{
				m_ptMyType = ParserType.EQ;
			}
			else
			{
				m_ptMyType = theType;
			}
			switch (m_ptMyType)
			{
				case ParserType.EQ:
					this.m_glpMyLineParser = new EQLineParser(this);				
					break;
				default:
					break;
			}
		
			// Created here and again in StartParse, because StopParse drops the thread and a
			// stopped thread cannot be started again.
			m_thLogReader = new Thread(new ThreadStart(this.ThreadLogReader));
			m_thLogReader.Name = "LogReader";
		}
		#endregion constructors

		#region properties
		public string LogFile
		{
			get { return m_sLogFile;}
			set { m_sLogFile = value; }
		}

		public ulong InitialLogPosition
		{
			get { return m_nInitialLogPosition;}
			set { m_nInitialLogPosition = value; }
		}

		public ulong TotalLogFileSize
		{
			get { return m_nTotalLogFileSize;}
			set { m_nTotalLogFileSize = value; }
		}

		public ulong ActualLogFilePosition
		{
			get { return m_nActualLogFilePos;}
			set { m_nActualLogFilePos = value; }
		}

		public string CharacterName
		{
			get {	return m_sCharacterName;	}
			set {	m_sCharacterName = value;	}
		}

		public AppConfig TheAppConfig
		{
			get {	return m_TheAppConfig;	}
			set {	m_TheAppConfig = value;	}
		}

		/// <summary>
		/// Returns 0 when no line parser exists, so callers need no null check.
		/// </summary>
		public uint TotalParsedEncounters
		{
			get {
				if (m_glpMyLineParser == null)
				{
					return 0;
				}
				return m_glpMyLineParser.HistoricalEncountersNumber; 
			}
		}

		public DateTime LastParsedDate
		{
			get
			{
				if (m_glpMyLineParser != null)
				{
					return m_glpMyLineParser.LastParsedDate;
				}
				// DateTime.MinValue when there is no line parser.
				return new DateTime();
			}
		}

		public DateTime ParseFromDate
		{
			get {
				if (m_glpMyLineParser == null)
				{
					return new DateTime();
				}
				return m_glpMyLineParser.ParseFromDate; 
			}
			set
			{
				if (m_glpMyLineParser != null)
				{
					m_glpMyLineParser.ParseFromDate = value;
				}
			}
		}
		#endregion properties

		#region Events
		//***********************************
		// NewClosedEncounter
		//***********************************
		public event EventHandler<EncounterEventArgs> NewClosedEncounterEvent;

		protected virtual void RaiseClosedEncounterEvent(EncounterEventArgs eva) 
		{
			if (this.NewClosedEncounterEvent != null) 
			{
				this.NewClosedEncounterEvent(this, eva);
			}
		}


		//***********************************
		// PlayerListBegin
		//***********************************
		public event EventHandler PlayerListBeginEvent;

		protected virtual void RaisePlayerListBeginEvent() 
		{
			if (this.PlayerListBeginEvent != null) 
			{
				this.PlayerListBeginEvent(this, new EventArgs());
			}
		}


		//***********************************
		// NewCharInPlayerList
		//***********************************
		public event EventHandler<CharInPlayerListArgs> NewCharInPlayerListEvent;

		protected virtual void RaiseNewCharInPlayerListEvent(CharInPlayerListArgs arg) 
		{
			if (this.NewCharInPlayerListEvent != null) 
			{
				this.NewCharInPlayerListEvent(this, arg);
			}
		}
	
		//***********************************
		// NewPetIdentified
		//***********************************
		public event EventHandler<PetIdentifiedArgs> NewPetIdentifiedEvent;

		protected virtual void RaiseNewPetIdentified(PetIdentifiedArgs arg) 
		{
			if (this.NewPetIdentifiedEvent != null) 
			{
				this.NewPetIdentifiedEvent(this, arg);
			}
		}
	
		//***********************************
		// PlayerListEnd
		//***********************************
		public event EventHandler PlayerListEndEvent;

		protected virtual void RaisePlayerListEndEvent() 
		{
			if (this.PlayerListEndEvent != null) 
			{
				this.PlayerListEndEvent(this, new EventArgs());
			}
		}
		#endregion Events

		public void NewClosedEncounter(GenericEncounter ge)
		{
			this.RaiseClosedEncounterEvent(new EncounterEventArgs(ge));
		}
	
		public void PlayerListBegin()
		{
			this.RaisePlayerListBeginEvent();
		}	
	
		public void NewCharInPlayerList(CharInPlayerListArgs arg)
		{
			this.RaiseNewCharInPlayerListEvent(arg);
		}	
	
		public void NewPetIdentified(PetIdentifiedArgs arg)
		{
			this.RaiseNewPetIdentified(arg);
		}	
	
		public void PlayerListEnd()
		{
			this.RaisePlayerListEndEvent();
		}
		
		#region Methods
		/// <summary>
		/// This thread method will open the log file, read it until asked to stop and
		/// close it
		/// Here is the heart of the log parser
		/// </summary>
		private void ThreadLogReader()
		{
			// ReadWrite sharing lets the game keep writing to the log while it is read here.
			FileStream fsMyLogFile = new FileStream(m_sLogFile, FileMode.Open, FileAccess.Read, System.IO.FileShare.ReadWrite);
			byte[] arrBytes = new byte[this.TheAppConfig.FastReadingBuffer];
			ASCIIEncoding ascEncoding = new ASCIIEncoding();
			string sReadLine;
			string sPreviousIncompleteLine = null;
			int iIndexReadBytes, iNbBytes;
			int iIndexEnd;
			int iReadingBuffer = this.TheAppConfig.FastReadingBuffer;

			// first of all, we should control that previous file has not been erased
			if (this.m_nInitialLogPosition > (ulong) fsMyLogFile.Length)
			{
				this.m_nInitialLogPosition = (ulong) fsMyLogFile.Length;
			}

			fsMyLogFile.Position = (long)this.m_nInitialLogPosition;
			
			while (false == m_bThreadStopNOW)   
			{
				try
				{				
					do 
					{
						TotalLogFileSize = (ulong) fsMyLogFile.Length;
						ActualLogFilePosition = (ulong) fsMyLogFile.Position;
						// it is important not to read the last buffer when using the fast reading mode, because
						// the full line could not be complete
						if (fsMyLogFile.Position < fsMyLogFile.Length - iReadingBuffer)
						{
							iNbBytes = fsMyLogFile.Read(arrBytes, 0, iReadingBuffer);
							iIndexReadBytes = 0;
							while (iIndexReadBytes < iNbBytes)
							{
								iIndexEnd = iIndexReadBytes;
								// Searches for LF only; any CR stays in the line passed to the
								// parser.
								while ((iIndexEnd < iNbBytes) && (((char)arrBytes[iIndexEnd]) != '\n'))
								{
									iIndexEnd++;
								}

								// if there is no end to the line
								// copy it so the next buffer can be
								// analyzed with the last line of 
								// this buffer
								if (iIndexEnd >= iNbBytes)
								{
									if (sPreviousIncompleteLine == null)
									{
										sPreviousIncompleteLine = ascEncoding.GetString(arrBytes, iIndexReadBytes, iIndexEnd - iIndexReadBytes);
									}
									else
									{
										sPreviousIncompleteLine = sPreviousIncompleteLine + ascEncoding.GetString(arrBytes, iIndexReadBytes, iIndexEnd - iIndexReadBytes);											  
									}
								}
								else
								{
									// read this line, including its line feed, and include it in the log
									sReadLine = ascEncoding.GetString(arrBytes, iIndexReadBytes, iIndexEnd - iIndexReadBytes + 1);
									if (sPreviousIncompleteLine != null)
									{
										sReadLine = sPreviousIncompleteLine + sReadLine;
										sPreviousIncompleteLine = null;
									}
									ParseLine(sReadLine);
								}

								// Skips the LF; if the buffer ended without one, this exceeds
								// iNbBytes and ends the loop.
								iIndexReadBytes = iIndexEnd + 1;
							}
							// Lets pending Windows messages run between buffers during long
							// catch-up reads.
							Application.DoEvents();
						}
						// if the Fast reading was selected but the current position is near the end, let's
						// come back in non fast mode, to get the complete lines
						if ((iReadingBuffer == this.TheAppConfig.UpToDateReadingBuffer) && (fsMyLogFile.Position < fsMyLogFile.Length - this.TheAppConfig.FastReadingBuffer))
						{
							iReadingBuffer = this.TheAppConfig.FastReadingBuffer;
						}
					} while ((fsMyLogFile.Position < fsMyLogFile.Length - iReadingBuffer) && (m_bThreadStopNOW == false));
				}
				catch (Exception )
				{
				}
				// After catching up, polls every 600 ms with the small buffer so newly written
				// lines show up quickly.
				Thread.Sleep(600);
				iReadingBuffer = this.TheAppConfig.UpToDateReadingBuffer;
			}
			fsMyLogFile.Close();
			fsMyLogFile.Dispose();
			// StopParse waits on this flag and on the thread state, so it must be set after the
			// file is closed.
			m_bThreadStopNOW = true;
		}

		/// <summary>
		/// Hands the line over to the line parser
		/// </summary>
		/// <param name="sTheLine">Line read in the log file</param>
		private void ParseLine(string sTheLine)
		{
			this.m_glpMyLineParser.ParseLine(sTheLine);
		}
		#endregion Methods

		/// <summary>
		/// Starts the analysis
		/// </summary>
		public bool StartParse()
		{
			// the thread has been used so let's put it again in good shape
			if (m_thLogReader == null)
			{
				m_thLogReader = new Thread(new ThreadStart(this.ThreadLogReader));
				m_thLogReader.Name = "LogReader";
			}

			// if the log file doesn't exist, return
			if (!File.Exists(this.LogFile))
			{
				return false;
			}

			// if the thread is already running, or sleeping between polls, return
			if (m_thLogReader.IsAlive)
			{
				return true;
			}

			this.m_bThreadStopNOW = false;
			InitParse();
			m_thLogReader.Start();
			
			return true;
		}
		
		private void InitParse()
		{
			// Resets only the displayed position; reading starts at InitialLogPosition.
			ActualLogFilePosition = 0;
			if (this.m_glpMyLineParser != null)
			{
				this.m_glpMyLineParser.InitParse();
			}
		}

		public void StopParse()
		{
			// if the thread has been started and as to be stopped
			if (m_thLogReader != null && (m_thLogReader.ThreadState != System.Threading.ThreadState.Unstarted) && (m_thLogReader.ThreadState != System.Threading.ThreadState.Stopped))
			{
				this.m_bThreadStopNOW = true;

				// stop the thread
				while ((m_bThreadStopNOW == true) && (m_thLogReader.ThreadState != System.Threading.ThreadState.Stopped))
				{
					Thread.Sleep(100);
				}
				m_thLogReader = null;
			}
		}
		/// <summary>
		/// This function is used by other classes in order to get an idea about what is the description
		/// and the total dps of current mobs fight
		/// </summary>
		public void GetCurrentEncounterParticipants(out string sEncounterNames, ref uint nTotalFightTime, ref uint nTotalHps, Hashtable htEncountersParticipants)
		{
			sEncounterNames = null;
			if (m_glpMyLineParser != null)
			{
				m_glpMyLineParser.GetCurrentEncounterParticipants(out sEncounterNames, ref nTotalFightTime, ref nTotalHps, htEncountersParticipants);
			}
		}
	}
}
