/*
 * Keeps a rolling log of timestamped lines, mirrored to gamelog.txt under the persistent data
 * path. Awake sets the path, Start loads any existing file into memory, and each WriteLine appends
 * a line, drops the oldest past 100 and rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameLogMgr : MonoBehaviour
{
    #region Fields
    private string _textFilePath;
    public string textFilePath { get { return _textFilePath; } }
    public const int maxLogFileLines = 100;
    private List<string> logLines = new List<string>();
    #endregion

    #region Methods
    public void Awake()
    {
        _textFilePath = Application.persistentDataPath + "/gamelog.txt";
    }

    public void Start()
    {
        if(File.Exists(_textFilePath))
        {
            string line;
            StreamReader textReader = new StreamReader(_textFilePath);
            while((line = textReader.ReadLine()) != null)
            {
                logLines.Add(line);
            }
            textReader.Close();
        }
    }

    public void WriteLine(string message)
    {
        logLines.Add(string.Format("{0} @ {1} > {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), message));

        // Only one line is dropped per call, so a loaded file already over 100 lines stays over
        // the cap.
        if(logLines.Count > maxLogFileLines)
        {
            logLines.RemoveAt(0);
        }

        // rewrite the whole file
        using(StreamWriter textWriter = File.CreateText(_textFilePath))
        {
            foreach(string line in logLines)
            {
                textWriter.WriteLine(line);
            }
        }
    }
    #endregion
}
