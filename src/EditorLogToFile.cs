/*
 * Appends each Unity log message and its stack trace to a text file in a folder on the desktop
 * while this component is enabled.
 */
using UnityEngine;
using System;
using System.IO;

public class EditorLogToFile : MonoBehaviour{
 private string filename = "";
 
 private void OnEnable () {
    Application.logMessageReceived += Log;
 }
 private void OnDisable () {
    Application.logMessageReceived -= Log;
 }
 
 public void Log (string logString, string stackTrace, LogType type) {
    // The path is built and the folder created only on the first message. After that, filename is
    // no longer empty.
    if (filename == "") {
       string d = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Desktop) + "/SPACEREVENGE_LOGS";
       System.IO.Directory.CreateDirectory (d);
       filename =  d + "/gameplay_log.txt";
    }
    // Write errors are swallowed so the log callback never throws.
    try {
       File.AppendAllText (filename, logString + "\n");
       File.AppendAllText (filename, stackTrace + "\n");
    }catch{
    }
 }
}
