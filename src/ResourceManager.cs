/*
 * Reads and writes text files under a Resources folder in persistent data storage and maps their
 * JSON to and from objects with LitJson. Reads try the persistent file first and fall back to
 * Unity's bundled Resources, so a saved file shadows a bundled asset of the same name.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public sealed class ResourceManager 
{
	static string _resourcesPath = Application.persistentDataPath + "/Resources/";
	
	public static bool FileExists( string filePath ) 
	{
		string internalPath = _resourcesPath + filePath;
		// Resources.Load paths carry no extension, so everything from the last dot is cut, e.g.
		// "levels/a.json" becomes "levels/a".
		string resourcesPath = filePath.Remove(filePath.LastIndexOf('.'));
		return File.Exists( internalPath ) || null != Resources.Load( resourcesPath, typeof(TextAsset) );
	}
	
	public static TextReader LoadText( string filePath ) 
	{
		TextReader reader = null;
		string internalPath = _resourcesPath + filePath;
		if (File.Exists(internalPath) ) 
		{
			reader = new StreamReader( internalPath );
		}
		if (reader == null) 
		{
			TextAsset asset = Resources.Load( filePath.Remove(filePath.LastIndexOf('.')), typeof(TextAsset)) as TextAsset;
			if ( null != asset ) 
				reader = new StringReader(asset.text);
		}
		
		return reader;
	}
	
	public static StreamWriter SaveStream(string filePath) 
	{
		StreamWriter writer = null;
		
		FileInfo file = new FileInfo( _resourcesPath + filePath );
		if (file.Exists) 
		{
			// Passing false overwrites the existing file rather than appending.
			writer = new StreamWriter( _resourcesPath + filePath, false );
		} 
		else 
		{
			// Creates any missing parent folders before creating the file.
			file.Directory.Create();
			writer = file.CreateText();
		}
		return writer;
	}
	
	public static T DeserializeFromTextFile<T>(string path) 
	{
		T deserialized = default(T);

		using ( TextReader reader = LoadText(path)  ) 
		{
			// Neither the persistent file nor a bundled asset exists, so the caller gets
			// default(T), e.g. null for a class.
			if ( null == reader)
				return default(T);
			
			string json = reader.ReadToEnd();
			deserialized = LitJson.JsonMapper.ToObject<T>(json);
		}
		
		return deserialized;
	}
	
	public static bool SerializeToTextFile(string path, object obj) 
	{
		using ( TextWriter writer = SaveStream(path) ) 
		{
			if( null == writer)
				return false;
			
			LitJson.JsonMapper.ToJson(obj, new LitJson.JsonWriter(writer) );
		}
		return true;
	}
}
