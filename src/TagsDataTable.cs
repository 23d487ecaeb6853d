/*
 * Defines a DataTable named Tags with an auto-numbered integer key TAGID and eight length-limited
 * string columns, and gives typed access to its rows as TagsRow. The public constructor builds the
 * columns through InitClass. Clone instead relies on InitVars to bind the column fields to columns
 * that already exist, found by name. Row creation goes through NewRow, which the NewRowFromBuilder
 * and GetRowType overrides turn into TagsRow instances. Every cast to TagsRow in the table's
 * members depends on those overrides.
 */
namespace ZentaRa {
    
    
    /// <summary>
    ///Represents the strongly named DataTable class.
    ///</summary>
    public class TagsDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
        
        /// <summary>
        /// Each column field is set either by InitClass when it creates the column or by InitVars
        /// when it looks the column up by name, and the property getters below return these fields
        /// as they stand.
        /// </summary>
        private global::System.Data.DataColumn columnTAGID;
        
        private global::System.Data.DataColumn columnComponentName;
        
        private global::System.Data.DataColumn columnVarName;
        
        private global::System.Data.DataColumn columnPoint;
        
        private global::System.Data.DataColumn columnMType;
        
        private global::System.Data.DataColumn columnMArea;
        
        private global::System.Data.DataColumn columnMZone;
        
        private global::System.Data.DataColumn columnElementID;
        
        private global::System.Data.DataColumn columnMRegion;
        
        /// <summary>
        /// The table name is set first, then InitClass adds the columns, the key constraint and the
        /// length limits.
        /// </summary>
        public TagsDataTable() {
            this.TableName = "Tags";
            this.InitClass();
        }
        
        /// <summary>
        /// Copies the name, Prefix and MinimumCapacity of another table, but copies CaseSensitive,
        /// Locale and Namespace only where they differ from those of that table's DataSet. The
        /// table must belong to a DataSet because its DataSet is read unconditionally. No columns
        /// are added here, and the column fields stay null until InitVars runs.
        /// </summary>
        internal TagsDataTable(global::System.Data.DataTable table) {
            this.TableName = table.TableName;
            if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                this.CaseSensitive = table.CaseSensitive;
            }
            if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                this.Locale = table.Locale;
            }
            if ((table.Namespace != table.DataSet.Namespace)) {
                this.Namespace = table.Namespace;
            }
            this.Prefix = table.Prefix;
            this.MinimumCapacity = table.MinimumCapacity;
        }
        
        public global::System.Data.DataColumn TAGIDColumn {
            get {
                return this.columnTAGID;
            }
        }
        
        public global::System.Data.DataColumn ComponentNameColumn {
            get {
                return this.columnComponentName;
            }
        }
        
        public global::System.Data.DataColumn VarNameColumn {
            get {
                return this.columnVarName;
            }
        }
        
        public global::System.Data.DataColumn PointColumn {
            get {
                return this.columnPoint;
            }
        }
        
        public global::System.Data.DataColumn MTypeColumn {
            get {
                return this.columnMType;
            }
        }
        
        public global::System.Data.DataColumn MAreaColumn {
            get {
                return this.columnMArea;
            }
        }
        
        public global::System.Data.DataColumn MZoneColumn {
            get {
                return this.columnMZone;
            }
        }
        
        public global::System.Data.DataColumn ElementIDColumn {
            get {
                return this.columnElementID;
            }
        }
        
        public global::System.Data.DataColumn MRegionColumn {
            get {
                return this.columnMRegion;
            }
        }
        
        /// <summary>
        /// Browsable(false) keeps this row count out of property grids; it is the same number as
        /// Rows.Count.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public int Count {
            get {
                return this.Rows.Count;
            }
        }
        
        /// <summary>
        /// The cast holds because NewRowFromBuilder makes every row of this table a TagsRow; an
        /// index outside 0 to Count - 1 throws as Rows does.
        /// </summary>
        public TagsRow this[int index] {
            get {
                return ((TagsRow)(this.Rows[index]));
            }
        }
        
        /// <summary>
        /// Rows.Add refuses a row that already belongs to a table, so pass a row from NewTagsRow
        /// that has not been added yet.
        /// </summary>
        public void AddTagsRow(TagsRow row) {
            this.Rows.Add(row);
        }
        
        /// <summary>
        /// The values array follows the column order set in InitClass, so any reordering there must
        /// be mirrored here. The leading null leaves TAGID to auto-increment: with the default seed
        /// 0 and step 1, the first row added to an empty table gets TAGID 0 and the next gets 1. A
        /// string longer than its column's MaxLength makes the assignment throw.
        /// </summary>
        public TagsRow AddTagsRow(string ComponentName, string VarName, string Point, string MType, string MArea, string MZone, string ElementID, string MRegion) {
            TagsRow rowTagsRow = ((TagsRow)(this.NewRow()));
            object[] columnValuesArray = new object[] {
                    null,
                    ComponentName,
                    VarName,
                    Point,
                    MType,
                    MArea,
                    MZone,
                    ElementID,
                    MRegion};
            rowTagsRow.ItemArray = columnValuesArray;
            this.Rows.Add(rowTagsRow);
            return rowTagsRow;
        }
        
        /// <summary>
        /// This works because Constraint1 in InitClass makes TAGID the primary key; it returns null
        /// when no row has that key.
        /// </summary>
        public TagsRow FindByTAGID(int TAGID) {
            return ((TagsRow)(this.Rows.Find(new object[] {
                        TAGID})));
        }
        
        /// <summary>
        /// Yields the rows as plain objects; each one is a TagsRow when it was created through this
        /// table.
        /// </summary>
        public virtual global::System.Collections.IEnumerator GetEnumerator() {
            return this.Rows.GetEnumerator();
        }
        
        /// <summary>
        /// base.Clone copies the schema into a table made by CreateInstance. InitVars then points
        /// the column fields at the clone's own columns, so typed access on the clone reads the
        /// clone's columns.
        /// </summary>
        public override global::System.Data.DataTable Clone() {
            TagsDataTable cln = ((TagsDataTable)(base.Clone()));
            cln.InitVars();
            return cln;
        }
        
        /// <summary>
        /// Lets Clone and other base-class copies produce a TagsDataTable rather than a plain
        /// DataTable.
        /// </summary>
        protected override global::System.Data.DataTable CreateInstance() {
            return new TagsDataTable();
        }
        
        /// <summary>
        /// Looks each column up by name; a missing name leaves its field null, and later typed
        /// access through that field fails.
        /// </summary>
        internal void InitVars() {
            this.columnTAGID = base.Columns["TAGID"];
            this.columnComponentName = base.Columns["ComponentName"];
            this.columnVarName = base.Columns["VarName"];
            this.columnPoint = base.Columns["Point"];
            this.columnMType = base.Columns["MType"];
            this.columnMArea = base.Columns["MArea"];
            this.columnMZone = base.Columns["MZone"];
            this.columnElementID = base.Columns["ElementID"];
            this.columnMRegion = base.Columns["MRegion"];
        }
        
        /// <summary>
        /// The order in which columns are added defines the ItemArray order that AddTagsRow depends
        /// on. The true argument of the unique constraint makes TAGID the primary key, which
        /// FindByTAGID needs. MaxLength makes a longer string fail on assignment; for example, a
        /// 5-character MArea exceeds its limit of 4.
        /// </summary>
        private void InitClass() {
            this.columnTAGID = new global::System.Data.DataColumn("TAGID", typeof(int), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnTAGID);
            this.columnComponentName = new global::System.Data.DataColumn("ComponentName", typeof(string), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnComponentName);
            this.columnVarName = new global::System.Data.DataColumn("VarName", typeof(string), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnVarName);
            this.columnPoint = new global::System.Data.DataColumn("Point", typeof(string), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnPoint);
            this.columnMType = new global::System.Data.DataColumn("MType", typeof(string), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnMType);
            this.columnMArea = new global::System.Data.DataColumn("MArea", typeof(string), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnMArea);
            this.columnMZone = new global::System.Data.DataColumn("MZone", typeof(string), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnMZone);
            this.columnElementID = new global::System.Data.DataColumn("ElementID", typeof(string), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnElementID);
            this.columnMRegion = new global::System.Data.DataColumn("MRegion", typeof(string), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnMRegion);
            this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] { this.columnTAGID}, true));
            this.columnTAGID.AutoIncrement = true;
            this.columnTAGID.AllowDBNull = false;
            this.columnTAGID.ReadOnly = true;
            this.columnTAGID.Unique = true;
            this.columnComponentName.MaxLength = 26;
            this.columnVarName.MaxLength = 20;
            this.columnPoint.MaxLength = 10;
            this.columnMType.MaxLength = 5;
            this.columnMArea.MaxLength = 4;
            this.columnMZone.MaxLength = 4;
            this.columnElementID.MaxLength = 25;
            this.columnMRegion.MaxLength = 4;
        }
        
        /// <summary>
        /// Returns a detached TagsRow with this table's columns; it joins the table only when
        /// passed to AddTagsRow.
        /// </summary>
        public TagsRow NewTagsRow() {
            return ((TagsRow)(this.NewRow()));
        }
        
        /// <summary>
        /// Makes every row built by NewRow a TagsRow, which the casts in this class and the TagsRow
        /// constructor rely on.
        /// </summary>
        protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
            return new TagsRow(builder);
        }
        
        protected override global::System.Type GetRowType() {
            return typeof(TagsRow);
        }
        
        /// <summary>
        /// Rows.Remove takes the row out of the collection at once rather than marking it deleted,
        /// so no pending deletion remains for it.
        /// </summary>
        public void RemoveTagsRow(TagsRow row) {
            this.Rows.Remove(row);
        }
    }
}
