using System;

namespace ZentaRa
{
    /// <summary>
    /// How the MW of a schedule is given: followed from a tag (Dynamic) or written in the schedule (Static).
    /// </summary>
    public enum ScheduleType
    {
        Dynamic,
        Static
    }

    /// <summary>
    /// Unknown comes first, so it is the default value of an unset field.
    /// </summary>
    public enum ScheduleContentType
    {
        Unknown,
        Meter,
        Fuel
    }

    public enum ScheduleModel
    {
        Buy,
        Sell,
        BuySell
    }

    /// <summary>
    /// Values combine as bits; for example, New | Active is 17, and Default (0) means no flag is
    /// set.
    /// </summary>
    [Flags]
    public enum StatusFilterType
    {
        Default = 0,
        New = 1,
        Expired = 2,
        Deactivated = 4,
        Completed = 8,
        Active = 16
    }

    public enum DateFilterType
    {
        All,
        Range
    }

    /// <summary>
    /// Active state of a schedule, stored as smallint in ITSchedules.Inactive.
    /// </summary>
    public enum InactiveType : short
    {
        New = 0,
        Cancelled = 1,
        PartiallyComplete = 2,
        Active = 3
    }

    public enum ScheduleStatus
    {
        New,
        Expired,
        Cancelled,
        PartiallyComplete,
        Complete,
        Today,
        Tomorrow,
        ThisWeek,
        NextWeek,
        Later
    }

    public enum ProjectChangeModuleTypes
    {
        ITS,
        SSM,
        ILS,
        AGC,
        SLF,
        PRI,
        UNK
    }

    public enum ProjectChangeActionTypes
    {
        Deleted,
        Modified
    }

    public enum MeterPMaxCalculationType
    {
        InterchangeCapabilityLimit,
        NetSchedulePower
    }
}
