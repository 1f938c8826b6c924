/*
 * Carries the identifiers, column metadata and state that a pager request needs, and validates the
 * required identifiers. PagerFactory manages pager data sources: types implementing
 * IPagerDataSource are registered by name as transient services and resolved through App. It
 * clears cached query data by session and pager id, and fetches a page of data by wrapping the
 * arguments in a PagerInfo.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Models;


namespace Galbenia.Web.DataSources;

[Serializable]
public class PagerArgs
{
	public string UID { get; set; }
	public string PagerID { get; set; }
	public string ProviderName { get; set; }

	/// <summary>
	/// Starts as an empty dictionary, so it is non-null unless a caller assigns null.
	/// </summary>
	public Dictionary<string, ColumnDetail> ColumnData { get; set; } =
		new Dictionary<string, ColumnDetail>();

	public string GridExpandInfoId { get; set; }
	public bool ShowBaseInfoExpand { get; set; }

	public bool HasReportFormula { get; set; }

	public object State { get; set; }

}

public static class PagerArgsExtensions
{
	/// <summary>
	/// Throws ArgumentNullException when args is null, or when PagerID or UID is null or empty.
	/// </summary>
	public static void Validay( this PagerArgs args )
	{
		if ( args is null )
			throw new ArgumentNullException( nameof( args ) );

		if ( string.IsNullOrEmpty( args.PagerID ) )
			throw new ArgumentNullException( "pagerId" );

		if ( string.IsNullOrEmpty( args.UID ) )
			throw new ArgumentNullException( "SessionID" );

		if ( string.IsNullOrEmpty( args.PagerID ) )
			throw new ArgumentNullException( "PagerID" );
	}
}

public class PagerFactory
{
	/// <summary>清理查询资料的缓存</summary>
	public static void InvalidateCache/*查询设定*/( string sessionID, string pagerID )
	{
		// The cache provider call is skipped when no provider is configured; the table filter
		// entry is removed either way.
		GalbeniaWebApp.CacheProvider?.Remove( sessionID, pagerID );
		Caches.TableFilterCache.RemoveInfo( Constants.GalbeniaConstants.GetDataTableName( sessionID, pagerID ) );
	}

	public static void Set( string named, Type type )
	{
		if ( !typeof(IPagerDataSource).IsAssignableFrom( type ) )
			throw new ScriptTagException( $"<Pager> 的 DataSource ({type.Name}) 未实现接口 {typeof(IPagerDataSource).Name}" );

		App.RegisterNotExists<IPagerDataSource>( named, type, Galbenia.Dependency.DependencyLifeStyle.Transient );
	}
	public static IPagerDataSource Get( string named ) => App.GetServiceDefault<IPagerDataSource>( named );

	public static object GetPagerData(
		PagerArgs args, IHashObject queryParams,
		DataOrder[] orders, DataFilter filter, int first,
		int count )
	{
		PagerInfo pager = new PagerInfo( args );

		return pager.GetPagerData( queryParams, orders, filter, null, first, count );
	}
}
