/*
 * Checks the interchange database, stores a tariff and then a schedule that names it for a new
 * element, then reads both back and prints them with the tariff names and the area list; the
 * tariff is stored first so that the schedule can carry its ID.
 */
using System;
using System.Data;
using LordelinServerTracker;
using ZentaRa;

// Stores a tariff and a schedule through the library, reads them back and prints the tariff names,
// the element's schedules and the area list. Run it with mono against the SQL Server stand-in.
public static class Program
{
    public static int Main()
    {
        InterchangeClient client = new InterchangeClient();
        string error = null;
        if (!client.CheckConnection(DATABASE_ENTITIES.INTERCHANGE, ref error))
        {
            Console.Error.WriteLine("No database: " + error);
            return 1;
        }

        // Time of day to the millisecond, for example 14:03:07.250 gives 140307250, which keeps
        // the IDs of one run apart from those of earlier runs that day.
        string suffix = DateTime.UtcNow.ToString("HHmmssfff");
        Tariff tariff = new Tariff("<Tariff TariffCharge=\"1.5\" />") { ID = "Tariff-" + suffix };
        tariff.Insert(client.GetConnectionStringSettings(DATABASE_ENTITIES.SERVER_DATA));
        Console.WriteLine("Stored tariff {0}: {1}", tariff.ID, Tariff.GetTariff(client.GetConnectionStringSettings(DATABASE_ENTITIES.SERVER_DATA), tariff.ID).Content);

        string element = "Meter-" + suffix;
        Schedule schedule = new Schedule("Schedule-" + suffix, element, "Neighbour");
        schedule.ContentType = ScheduleContentType.Meter;
        schedule.Type = ScheduleType.Static;
        schedule.MW = "50";
        schedule.TariffID = tariff.ID;
        DataTablePack schedules = Schedule.GetSchedules(client, element);
        // NewRow gives a row with the columns of the fetched table, which Update fills before the
        // row is added for UpdateDB to write.
        DataRow row = schedules.dt.NewRow();
        schedule.Update(row);
        schedules.dt.Rows.Add(row);
        Console.WriteLine("Stored {0} schedule(s)", Schedule.UpdateDB(schedules));

        Console.WriteLine("Tariff names: " + string.Join(", ", client.GetTariffNameList()));
        foreach (DataRow stored in Schedule.GetSchedules(client, element).dt.Rows)
        {
            // Rebuilt from the stored row, so the printed values are the ones read back.
            Schedule read = new Schedule(stored, element);
            Console.WriteLine("Schedule {0}: {1} -> {2}, {3} MW, tariff {4}, {5}", read.ScheduleID, read.MMID1, read.MMID2, read.MW, read.TariffID, read.Status);
        }
        Console.WriteLine("Areas: {0}", client.GetAreaList().Count);
        foreach (AreaEntryDescriptor area in client.GetAreaList())
        {
            Console.WriteLine("  {0} {1} ({2}): {3}", area.Area, area.AreaDescription, area.MType, area.MeterID);
        }
        return 0;
    }
}
