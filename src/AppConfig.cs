using System;
using System.IO;
using System.Xml.Serialization;

namespace FrogDMG
{
	/// <summary>
	/// XmlSerializer ignores this attribute; it relies on the public parameterless constructor and
	/// the public read/write properties, so a setting stays private unless it has both a getter and
	/// a setter.
	/// </summary>
	[Serializable]
	public class AppConfig
	{
		private int m_iMinFightsDur;
		private int m_iDaysToKeepEncounters;
		private int m_iMinDamageInRaid;
		private int m_iCloseEncountersAfter;
		private int m_iRefreshCurrentFightsEvery;
		private int m_iNewDataForInitialReadingPosition;
		private bool m_bAutoSwitchToHistorical;
		private bool m_bPaintMeInOtherColor;
		private bool m_bPaintEachClassDifferent;
		private int m_nFastReadingBuffer;
		private int m_nUpToDateReadingBuffer;
		private int m_iAutoConsiderEncounterWithThisFighters;
		private bool m_bUseScaledDPS;

		public int MinFightsDuration
		{
			get { return m_iMinFightsDur; }
			set { m_iMinFightsDur = value; }
		}
		public int DaysToKeepEncounters
		{
			get { return m_iDaysToKeepEncounters; }
			set { m_iDaysToKeepEncounters = value; }
		}
		public int MinDamageInRaid
		{
			get { return m_iMinDamageInRaid; }
			set { m_iMinDamageInRaid = value; }
		}

		public int CloseEncountersAfter
		{
			get { return m_iCloseEncountersAfter; }
			set { m_iCloseEncountersAfter = value; }
		}
		public int RefreshCurrentFightsEvery
		{
			get { return m_iRefreshCurrentFightsEvery; }
			set { m_iRefreshCurrentFightsEvery = value; }
		}

		public int NewDataForInitialReadingPosition
		{
			get { return m_iNewDataForInitialReadingPosition; }
			set { m_iNewDataForInitialReadingPosition = value; }
		}

		public bool AutoSwitchToHistorical
		{
			get { return m_bAutoSwitchToHistorical; }
			set { m_bAutoSwitchToHistorical = value; }
		}

		public bool PaintMeInOtherColor
		{
			get { return m_bPaintMeInOtherColor; }
			set { m_bPaintMeInOtherColor = value; }
		}
		public bool PaintEachClassDifferent
		{
			get { return m_bPaintEachClassDifferent; }
			set { m_bPaintEachClassDifferent = value; }
		}
		public int FastReadingBuffer
		{
			get { return m_nFastReadingBuffer; }
			set { m_nFastReadingBuffer = value; }
		}
		public int UpToDateReadingBuffer
		{
			get { return m_nUpToDateReadingBuffer; }
			set { m_nUpToDateReadingBuffer = value; }
		}

		/// <summary>
		/// The XML element takes this property name, not the field name, so renaming the property
		/// makes saved values fall back to the default of 7.
		/// </summary>
		public int AutoConsiderEncounterMinFighters
		{
			get { return m_iAutoConsiderEncounterWithThisFighters; }
			set { m_iAutoConsiderEncounterWithThisFighters = value; }
		}

		/// <summary>
		/// Every public property here becomes an XML element, so removing or renaming one silently
		/// drops that value from files that were already saved.
		/// </summary>
		public bool UseScaledDPS
		{
			get { return m_bUseScaledDPS; }
			set { m_bUseScaledDPS = value; }
		}

		/// <summary>
		/// These defaults apply to a fresh install and to any element missing from an older file,
		/// because XmlSerializer runs this constructor before assigning the values it finds.
		/// </summary>
		public AppConfig()
		{
			MinFightsDuration = 5;
			CloseEncountersAfter = 15;
			DaysToKeepEncounters = 30;
			MinDamageInRaid = 500;
			RefreshCurrentFightsEvery = 5;

			NewDataForInitialReadingPosition = 100;
			AutoSwitchToHistorical = true;

			PaintMeInOtherColor = true;
			PaintEachClassDifferent = false;
			// 1024 * 4 gives a buffer of 4096, far larger than the 100 used by
			// UpToDateReadingBuffer.
			FastReadingBuffer = 1024 * 4;
			UpToDateReadingBuffer = 100;

			AutoConsiderEncounterMinFighters = 7;

			UseScaledDPS = true;
		}




		#region Serialize/Deserialize
		// Method name: Serialize
		// Description: Writes this application configuration instance to a specified file
		//              in XML format.    
		// Arguments: sFileName  -  The file to write the Application configuration instance to (as XML)
		//            theInstance - Application configuration instance
		//
		public static void Serialize(string sFileName, AppConfig theInstance)
		{
			// Lets prepare a XML serializer object for our AppConfig class
			XmlSerializer ser = new XmlSerializer(theInstance.GetType());

			// Open up the file via a simple System.IO.StreamWriter object
			StreamWriter writer = System.IO.File.CreateText(sFileName);

			// Use the XmlSerializer.Serialize method to output the XML document 
			// based on our AppConfig class, using the StreamWriter to output 
			// the XML directly into the file
			ser.Serialize(writer, theInstance);

			// Flush and finish
			writer.Flush();
			// Close is not in a finally block, so if Serialize throws, the file stays open and may
			// be left partly written.
			writer.Close();
		}

		// Method name: Deserialize
		// Description: Reads a specified file (in XML format) into an Application configuration
		//              instance. If the file does not exist, null will be returned
		//              instead.
		//
		// Arguments: sFileName  -  The name of the XML file to the get the AppConfig information from
		//
		public static AppConfig Deserialize(string sFileName)
		{
			// Check if the XML file exists
			if (File.Exists(sFileName))
			{
				// Create a (de)serializer for the Application configuration type
				XmlSerializer ser = new XmlSerializer(typeof(AppConfig));

				// Use a StreamReader to point the serializer to the file that needs to be listed
				StreamReader reader = System.IO.File.OpenText(sFileName);

				// Let it rip! This will create a new AppConfig instance from the XML content
				AppConfig newAppConfigInstance;
				try
				{
					newAppConfigInstance = (AppConfig)(ser.Deserialize(reader));
				}
				finally
				{
					// Close the StreamReader, even when the file is not a valid AppConfig
					reader.Close();
				}

				// Return the new AppConfig object
				return (newAppConfigInstance);
			}
			else return null;
		}
		#endregion
	}
}
