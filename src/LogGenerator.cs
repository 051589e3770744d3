/*
 * Writes text lines to one shared log file, with ".txt" appended to the given name. Creating a new
 * file closes the previous one, and Log does nothing while no file is open.
 */
using UnityEngine;
using System.IO;

public static class LogGenerator
{
	
	private static StreamWriter streamWriter;
	
	public static void CreateLogFile(string name)
	{
		if(streamWriter != null) streamWriter.Close();
		streamWriter = File.CreateText(name + ".txt");
	}
	
	public static void CloseLogFile()
	{
		if(streamWriter != null)
		{
			streamWriter.Close();
			streamWriter = null;
		}
	}

	public static void Log(string text)
	{
		if(streamWriter != null) 
		{
			streamWriter.WriteLine(text);
		}
	}
	
}
