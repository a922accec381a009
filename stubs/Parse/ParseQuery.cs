// Stand-in for the Parse SDK's queries, run on the local store (ParseStore). Like the SDK's, a query
// is never changed: each Where/Select/Limit answers a new query. FirstAsync fails when nothing matches;
// FindAsync answers the matches (none: empty).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public sealed class ParseQuery<T> where T : ParseObject
	{
		readonly string _sClassName;
		readonly List<Func<ParseObject, bool>> _liConditions;
		readonly List<string> _liSelected;	// null: every field
		/// <summary>
		/// No limit is the default here, so FindAsync answers every match; a query to a Parse
		/// server with no limit set answers at most 100.
		/// </summary>
		readonly int _iLimit;			// -1: no limit

		internal ParseQuery( string sClassName )
			: this( sClassName, new List<Func<ParseObject, bool>>(), null, -1 )
		{
		}

		ParseQuery( string sClassName, List<Func<ParseObject, bool>> liConditions, List<string> liSelected, int iLimit )
		{
			_sClassName = sClassName;
			_liConditions = liConditions;
			_liSelected = liSelected;
			_iLimit = iLimit;
		}

		public ParseQuery<T> WhereEqualTo( string key, object value )
		{
			return Where( o => ParseStore.Compare( Field( o, key ), value ) == 0 );
		}

		public ParseQuery<T> WhereLessThanOrEqualTo( string key, object value )
		{
			return Where( o =>
			{
				int? iOrder = ParseStore.Compare( Field( o, key ), value );
				return iOrder.HasValue && iOrder.Value <= 0;
			} );
		}

		public ParseQuery<T> WhereContainedIn<TIn>( string key, IEnumerable<TIn> values )
		{
			List<TIn> liValues = new List<TIn>( values );
			return Where( o =>
			{
				object oField = Field( o, key );
				foreach( TIn value in liValues )
				{
					if( ParseStore.Compare( oField, value ) == 0 )
					{
						return true;
					}
				}
				return false;
			} );
		}

		public ParseQuery<T> Select( string key )
		{
			List<string> liSelected = ( null == _liSelected ) ? new List<string>() : new List<string>( _liSelected );
			liSelected.Add( key );
			return new ParseQuery<T>( _sClassName, _liConditions, liSelected, _iLimit );
		}

		public ParseQuery<T> Limit( int count )
		{
			return new ParseQuery<T>( _sClassName, _liConditions, _liSelected, count );
		}

		/// <summary>
		/// The work runs at once on the caller's thread and the task comes back already finished. A
		/// miss fails with InvalidOperationException, where the Parse SDK fails with a
		/// ParseException whose code is ObjectNotFound.
		/// </summary>
		public Task<T> FirstAsync()
		{
			try
			{
				List<T> liFound = Run( 1 );
				if( 0 == liFound.Count )
				{
					return Task.FromException<T>( new InvalidOperationException( "no " + _sClassName + " object matches the query" ) );
				}
				return Task.FromResult( liFound[0] );
			}
			catch( Exception e )
			{
				return Task.FromException<T>( e );
			}
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			try
			{
				return Task.FromResult<IEnumerable<T>>( Run( _iLimit ) );
			}
			catch( Exception e )
			{
				return Task.FromException<IEnumerable<T>>( e );
			}
		}

		ParseQuery<T> Where( Func<ParseObject, bool> condition )
		{
			List<Func<ParseObject, bool>> liConditions = new List<Func<ParseObject, bool>>( _liConditions );
			liConditions.Add( condition );
			return new ParseQuery<T>( _sClassName, liConditions, _liSelected, _iLimit );
		}

		List<T> Run( int iLimit )
		{
			List<T> liFound = new List<T>();
			foreach( ParseObject oRow in ParseStore.Load( _sClassName ) )
			{
				if( 0 <= iLimit && iLimit <= liFound.Count )
				{
					break;
				}
				if( _liConditions.TrueForAll( c => c( oRow ) ) )
				{
					liFound.Add( (T)Selected( oRow ) );
				}
			}
			return liFound;
		}

		ParseObject Selected( ParseObject oRow )
		{
			if( null == _liSelected )
			{
				return oRow;
			}
			ParseObject oResult = new ParseObject( oRow.ClassName );
			oResult.ObjectId = oRow.ObjectId;
			foreach( string sKey in _liSelected )
			{
				object oValue;
				if( oRow.dFields.TryGetValue( sKey, out oValue ) )
				{
					oResult.dFields[sKey] = oValue;
				}
			}
			return oResult;
		}

		static object Field( ParseObject o, string sKey )
		{
			object oValue;
			if( "objectId" == sKey )
			{
				return o.ObjectId;
			}
			return o.dFields.TryGetValue( sKey, out oValue ) ? oValue : null;
		}
	}
}
