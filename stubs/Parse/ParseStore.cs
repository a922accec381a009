// Stand-in for the Parse server: a small local store. Each class (table) is one JSON file
// <folder>/<ClassName>.json holding an array of objects, each with its "objectId"; a file field is
// { "__type": "File", "name": "<file in the folder>" }. The folder is the one the setting GAME_PARSE
// names, by default Application.persistentDataPath + "/parse". A missing file is an empty table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using StandIn;

namespace Parse
{
	internal static class ParseStore
	{
		static readonly object _oLock = new object();
		static readonly System.Random _rnd = new System.Random();

		public static string Folder
		{
			get { return Settings.Get( "GAME_PARSE", Application.persistentDataPath + "/parse" ); }
		}

		public static List<ParseObject> Load( string sClassName )
		{
			lock( _oLock )
			{
				List<ParseObject> liRows = new List<ParseObject>();
				string sFile = TableFile( sClassName );
				if( !File.Exists( sFile ) )
				{
					return liRows;
				}

				JsonData jdTable = JsonMapper.ToObject( File.ReadAllText( sFile ) );
				for( int i = 0; i < jdTable.Count; i++ )
				{
					ParseObject oRow = new ParseObject( sClassName );
					foreach( string sKey in jdTable[i].Keys )
					{
						if( "objectId" == sKey )
						{
							oRow.ObjectId = (string)jdTable[i][sKey];
						}
						else
						{
							oRow.dFields[sKey] = FromJson( jdTable[i][sKey] );
						}
					}
					liRows.Add( oRow );
				}
				return liRows;
			}
		}

		// writes the object's fields into its row (a new row, with a new objectId, for a new object)
		public static void Save( ParseObject oObject )
		{
			lock( _oLock )
			{
				List<ParseObject> liRows = Load( oObject.ClassName );
				ParseObject oRow = null;
				if( null != oObject.ObjectId )
				{
					oRow = liRows.Find( r => r.ObjectId == oObject.ObjectId );
				}
				if( null == oRow )
				{
					if( null == oObject.ObjectId )
					{
						oObject.ObjectId = NewObjectId();
					}
					oRow = new ParseObject( oObject.ClassName );
					oRow.ObjectId = oObject.ObjectId;
					liRows.Add( oRow );
				}
				// Only the object's own fields are merged in. No createdAt or updatedAt is
				// written, though a Parse server sets both on every save.
				foreach( KeyValuePair<string, object> kvField in oObject.dFields )
				{
					oRow.dFields[kvField.Key] = kvField.Value;
				}

				JsonWriter writer = new JsonWriter();
				writer.PrettyPrint = true;
				writer.WriteArrayStart();
				foreach( ParseObject oEntry in liRows )
				{
					writer.WriteObjectStart();
					writer.WritePropertyName( "objectId" );
					writer.Write( oEntry.ObjectId );
					foreach( KeyValuePair<string, object> kvField in oEntry.dFields )
					{
						writer.WritePropertyName( kvField.Key );
						ToJson( writer, kvField.Value );
					}
					writer.WriteObjectEnd();
				}
				writer.WriteArrayEnd();

				Directory.CreateDirectory( Folder );
				File.WriteAllText( TableFile( oObject.ClassName ), writer.ToString() );
			}
		}

		// the order of two field values: 0 equal, <0 / >0 less / greater; null when they don't compare
		public static int? Compare( object a, object b )
		{
			if( null == a || null == b )
			{
				return ( null == a && null == b ) ? 0 : (int?)null;
			}
			if( IsNumber( a ) && IsNumber( b ) )
			{
				return Convert.ToDouble( a ).CompareTo( Convert.ToDouble( b ) );
			}
			if( a is string && b is string )
			{
				return string.CompareOrdinal( (string)a, (string)b );
			}
			return a.Equals( b ) ? 0 : (int?)null;
		}

		static bool IsNumber( object o )
		{
			return o is int || o is long || o is double || o is float || o is short || o is byte || o is decimal;
		}

		static string TableFile( string sClassName )
		{
			return Path.Combine( Folder, sClassName + ".json" );
		}

		static string NewObjectId()
		{
			const string CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			char[] aId = new char[10];
			for( int i = 0; i < aId.Length; i++ )
			{
				aId[i] = CHARS[_rnd.Next( CHARS.Length )];
			}
			return new string( aId );
		}

		static object FromJson( JsonData jd )
		{
			if( null == jd )
			{
				return null;
			}
			switch( jd.GetJsonType() )
			{
				case JsonType.String:	return (string)jd;
				case JsonType.Boolean:	return (bool)jd;
				case JsonType.Int:		return (int)jd;
				case JsonType.Long:		return (long)jd;
				case JsonType.Double:	return (double)jd;
				case JsonType.Array:
				{
					List<object> liItems = new List<object>();
					for( int i = 0; i < jd.Count; i++ )
					{
						liItems.Add( FromJson( jd[i] ) );
					}
					return liItems;
				}
				case JsonType.Object:
				{
					// Only the File type is decoded. Any other "__type" object, such as a Pointer,
					// stays a plain dictionary, where the Parse SDK would turn it into its own
					// type.
					if( jd.Keys.Contains( "__type" ) && "File" == (string)jd["__type"] )
					{
						return new ParseFile( (string)jd["name"] );
					}
					Dictionary<string, object> dItems = new Dictionary<string, object>();
					foreach( string sKey in jd.Keys )
					{
						dItems[sKey] = FromJson( jd[sKey] );
					}
					return dItems;
				}
			}
			return null;
		}

		static void ToJson( JsonWriter writer, object oValue )
		{
			if( null == oValue )
			{
				writer.Write( (string)null );
			}
			else if( oValue is string )
			{
				writer.Write( (string)oValue );
			}
			else if( oValue is bool )
			{
				writer.Write( (bool)oValue );
			}
			else if( oValue is int || oValue is short || oValue is byte )
			{
				writer.Write( Convert.ToInt32( oValue ) );
			}
			else if( oValue is long )
			{
				writer.Write( (long)oValue );
			}
			else if( IsNumber( oValue ) )
			{
				writer.Write( Convert.ToDouble( oValue ) );
			}
			else if( oValue is ParseFile )
			{
				writer.WriteObjectStart();
				writer.WritePropertyName( "__type" );
				writer.Write( "File" );
				writer.WritePropertyName( "name" );
				writer.Write( ( (ParseFile)oValue ).Name );
				writer.WriteObjectEnd();
			}
			else if( oValue is IDictionary )
			{
				writer.WriteObjectStart();
				foreach( DictionaryEntry deItem in (IDictionary)oValue )
				{
					writer.WritePropertyName( deItem.Key.ToString() );
					ToJson( writer, deItem.Value );
				}
				writer.WriteObjectEnd();
			}
			else if( oValue is IEnumerable )
			{
				writer.WriteArrayStart();
				foreach( object oItem in (IEnumerable)oValue )
				{
					ToJson( writer, oItem );
				}
				writer.WriteArrayEnd();
			}
			else
			{
				// A DateTime lands here and is stored as its ToString text, so it reads back as a
				// string. Parse stores a date as a { "__type": "Date" } object.
				writer.Write( oValue.ToString() );
			}
		}
	}
}
