namespace LordelinServerTracker
{
    /// <summary>
    /// The databases of a PM server. Informational: the catalog passed beside it chooses the database.
    /// </summary>
    public enum DATABASE_ENTITIES
    {
        ISOMODEL,
        SERVER_CATALOG,
        SERVER_SNAPSHOT,
        INTERCHANGE,
        SERVER_DATA,
        SERVER_ETPC,
        SERVER_SQL
    }

    /// <summary>
    /// The kind of cache refresh that the OnCacheRefreshedEvent handlers are told of.
    /// </summary>
    public enum OpConCacheTypeEnum
    {
        CacheTypeSchedule,
        Applied
    }

    /// <summary>
    /// Raised by the PMServerTracker when the active PM server changes.
    /// </summary>
    public delegate void ActiveServerChangedHandler(uint Server);
}
