/*
 * Stores a string dictionary as a binary file named dataId under persistentDataPath. The format is
 * an Int32 count followed by key and value pairs, written as BinaryWriter length-prefixed strings.
 * The public methods open the file, call the private overload that matches the format, and close
 * the stream in finally. Deserialize returns null when the file does not exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;


public class DataSerializer {
	private Hashtable filestreams; //<string, System.IO.FileStream>
	
	
	public DataSerializer() {

	}
	
	public static void Serialize(string dataId, Dictionary<string, string> dictionary) {
		FileStream _stream = CreateStream(dataId);
		try {
			Serialize(dictionary, _stream);
		} finally {
			_stream.Close();
		}
	}
	
	public static Dictionary<string, string> Deserialize(string dataId) {
		FileStream _stream = OpenStream(dataId);
		if (_stream != null) {
			try {
				return Deserialize(_stream);
			} finally {
				_stream.Close();
			}
		}
		return null;
	}
	
	public static void Remove(string dataId) {
		string _filePath = Application.persistentDataPath + "/"+dataId;
		if (File.Exists(_filePath)) {
			File.Delete(_filePath);
		}
	}
	
	private static FileStream OpenStream(string dataId) {
		string _filePath = Application.persistentDataPath + "/"+dataId;
		
		Debug.Log("Open "+_filePath);
		if (File.Exists(_filePath)) {
			return File.Open(Application.persistentDataPath + "/"+dataId, FileMode.Open);
		}
		return null;
	}
	
	private static FileStream CreateStream(string dataId) {
		string _filePath = Application.persistentDataPath + "/"+dataId;
		Debug.Log("Open/Create "+_filePath);
		
		// OpenOrCreate does not truncate, so a shorter write leaves old bytes at the end of the
		// file. Deserialize reads only count pairs, so those bytes are never reached.
		return File.Open(_filePath, FileMode.OpenOrCreate);
	}
	
	private static void CloseStream(FileStream _sourceStream) {
		_sourceStream.Close();
	}
	
	private static void Serialize(Dictionary<string, string> dictionary, Stream stream) {
		BinaryWriter writer = new BinaryWriter(stream);
		
		writer.Write(dictionary.Count);
		
		foreach (KeyValuePair<string, string> _keyPair in dictionary) {
			Debug.Log(_keyPair.Key);
			writer.Write(_keyPair.Key);
			writer.Write(_keyPair.Value);
		}
		
		writer.Flush();
	}
	
	private static Dictionary<string, string> Deserialize(Stream stream) {
		BinaryReader reader = new BinaryReader(stream);
		
		int count = reader.ReadInt32();
		
		Dictionary<string, string> dictionary = new Dictionary<string, string>(count);
		for (int i = 0; i < count; ++i) {
			string key = reader.ReadString();
			string val = reader.ReadString();
			// Add throws on a repeated key. A file written by Serialize comes from a dictionary,
			// so its keys are distinct.
			dictionary.Add(key, val);
		}
		return dictionary;
	}
}
