// Stand-in for the Parse SDK's objects: no Parse server here, a small local store instead (ParseStore):
// one JSON file a class in the folder the setting GAME_PARSE names. SaveAsync writes the object back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		readonly string _sClassName;
		// the fields as stored: string, bool, int, long, double, lists, dictionaries, ParseFile
		internal readonly Dictionary<string, object> dFields = new Dictionary<string, object>();

		public ParseObject( string className )
		{
			_sClassName = className;
		}

		public string ClassName
		{
			get { return _sClassName; }
		}

		public string ObjectId { get; internal set; }

		public object this[string key]
		{
			get { return Get<object>( key ); }
			set { dFields[key] = value; }
		}

		public static ParseQuery<ParseObject> GetQuery( string className )
		{
			return new ParseQuery<ParseObject>( className );
		}

		// throws KeyNotFoundException for a field the object lacks (or that the query did not select)
		public T Get<T>( string key )
		{
			object oValue;
			if( "objectId" == key )
			{
				oValue = ObjectId;
			}
			else if( !dFields.TryGetValue( key, out oValue ) )
			{
				throw new KeyNotFoundException( "ParseObject " + _sClassName + " has no field " + key );
			}
			return (T)Convert( oValue, typeof( T ) );
		}

		public Task SaveAsync()
		{
			try
			{
				ParseStore.Save( this );
				return Task.CompletedTask;
			}
			catch( Exception e )
			{
				return Task.FromException( e );
			}
		}

		static object Convert( object oValue, Type tWanted )
		{
			if( null == oValue || tWanted.IsInstanceOfType( oValue ) )
			{
				return oValue;
			}

			// a list of T (IList<T>, List<T>, IEnumerable<T>, T[]) from any stored list
			Type tElement = ListElementType( tWanted );
			if( null != tElement && oValue is IEnumerable )
			{
				IList liResult = (IList)Activator.CreateInstance( typeof( List<> ).MakeGenericType( tElement ) );
				foreach( object oItem in (IEnumerable)oValue )
				{
					liResult.Add( Convert( oItem, tElement ) );
				}
				if( tWanted.IsArray )
				{
					Array aResult = Array.CreateInstance( tElement, liResult.Count );
					liResult.CopyTo( aResult, 0 );
					return aResult;
				}
				return liResult;
			}

			return System.Convert.ChangeType( oValue, tWanted, CultureInfo.InvariantCulture );
		}

		static Type ListElementType( Type tWanted )
		{
			if( tWanted.IsArray )
			{
				return tWanted.GetElementType();
			}
			if( tWanted.IsGenericType )
			{
				Type tDefinition = tWanted.GetGenericTypeDefinition();
				if( typeof( IList<> ) == tDefinition || typeof( List<> ) == tDefinition
					|| typeof( IEnumerable<> ) == tDefinition || typeof( ICollection<> ) == tDefinition
					|| typeof( IReadOnlyList<> ) == tDefinition )
				{
					return tWanted.GetGenericArguments()[0];
				}
			}
			return null;
		}
	}

	// a file stored beside the tables: { "__type": "File", "name": "promo.png" } in a table is the file
	// promo.png in the GAME_PARSE folder
	public sealed class ParseFile
	{
		readonly string _sName;

		public ParseFile( string name )
		{
			_sName = name;
		}

		public string Name
		{
			get { return _sName; }
		}

		public Uri Url
		{
			get { return new Uri( System.IO.Path.GetFullPath( System.IO.Path.Combine( ParseStore.Folder, _sName ) ) ); }
		}
	}
}
