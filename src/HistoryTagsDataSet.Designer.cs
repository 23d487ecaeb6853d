#pragma warning disable 1591

namespace ZentaRa {
    
    
    /// <summary>
    ///Represents strongly typed DataTable representation of database table.
    ///</summary>
    public class HistoryTagsDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
        private global::System.Data.DataColumn columnTAGID;
        
        private global::System.Data.DataColumn columnAtTime;
        
        private global::System.Data.DataColumn columnFlValue;
        
        private global::System.Data.DataColumn columnPtType;
        
        private global::System.Data.DataColumn columnPtQuality;

        private global::System.Data.DataColumn columnFlValuePrev;

        public HistoryTagsDataTable() {
            this.TableName = "HistoryTags";
            InitClass();
        }
        
        internal HistoryTagsDataTable(global::System.Data.DataTable table) {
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

        protected HistoryTagsDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                base(info, context) {
            this.InitVars();
        }
        
        public global::System.Data.DataColumn TAGIDColumn {
            get {
                return this.columnTAGID;
            }
        }
        
        public global::System.Data.DataColumn AtTimeColumn {
            get {
                return this.columnAtTime;
            }
        }
        
        public global::System.Data.DataColumn FlValueColumn {
            get {
                return this.columnFlValue;
            }
        }
        
        public global::System.Data.DataColumn PtTypeColumn {
            get {
                return this.columnPtType;
            }
        }
        
        public global::System.Data.DataColumn PtQualityColumn {
            get {
                return this.columnPtQuality;
            }
        }

        public global::System.Data.DataColumn FlValuePrevColumn {
            get {
                return this.columnFlValuePrev;
            }
        }
        
        [global::System.ComponentModel.Browsable(false)]
        public int Count {
            get {
                return this.Rows.Count;
            }
        }
        
        public HistoryTagsRow this[int index] {
            get {
                return ((HistoryTagsRow)(this.Rows[index]));
            }
        }
        
        public void AddHistoryTagsRow(HistoryTagsRow row) {
            this.Rows.Add(row);
        }
        
        public HistoryTagsRow AddHistoryTagsRow(int TAGID, System.DateTime AtTime, float FlValue, byte PtType, int PtQuality, float FlValuePrev) {
            HistoryTagsRow rowHistoryTagsRow = ((HistoryTagsRow)(this.NewRow()));
            object[] columnValuesArray = new object[] {
                    TAGID,
                    AtTime,
                    FlValue,
                    PtType,
                    PtQuality,
                    FlValuePrev};
            rowHistoryTagsRow.ItemArray = columnValuesArray;
            this.Rows.Add(rowHistoryTagsRow);
            return rowHistoryTagsRow;
        }
        
        public virtual global::System.Collections.IEnumerator GetEnumerator() {
            return this.Rows.GetEnumerator();
        }
        
        public override global::System.Data.DataTable Clone() {
            HistoryTagsDataTable cln = ((HistoryTagsDataTable)(base.Clone()));
            cln.InitVars();
            return cln;
        }
        
        protected override global::System.Data.DataTable CreateInstance() {
            return new HistoryTagsDataTable();
        }
        
        internal void InitVars() {
            this.columnTAGID = base.Columns["TAGID"];
            this.columnAtTime = base.Columns["AtTime"];
            this.columnFlValue = base.Columns["FlValue"];
            this.columnPtType = base.Columns["PtType"];
            this.columnPtQuality = base.Columns["PtQuality"];
            this.columnFlValuePrev = base.Columns["FlValuePrev"];
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitClass() {
            this.columnTAGID = new global::System.Data.DataColumn("TAGID", typeof(int), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnTAGID);
            this.columnAtTime = new global::System.Data.DataColumn("AtTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnAtTime);
            this.columnFlValue = new global::System.Data.DataColumn("FlValue", typeof(float), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnFlValue);
            this.columnPtType = new global::System.Data.DataColumn("PtType", typeof(byte), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnPtType);
            this.columnPtQuality = new global::System.Data.DataColumn("PtQuality", typeof(int), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnPtQuality);
            this.columnFlValuePrev = new global::System.Data.DataColumn("FlValuePrev", typeof(float), null, global::System.Data.MappingType.Element);
            base.Columns.Add(this.columnFlValuePrev);
        }
        
        public HistoryTagsRow NewHistoryTagsRow() {
            return ((HistoryTagsRow)(this.NewRow()));
        }
        
        protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
            return new HistoryTagsRow(builder);
        }
        
        protected override global::System.Type GetRowType() {
            return typeof(HistoryTagsRow);
        }

        public void RemoveHistoryTagsRow(HistoryTagsRow row) {
            this.Rows.Remove(row);
        }
    }
    
    /// <summary>
    ///Represents strongly named DataRow class.
    ///</summary>
    public class HistoryTagsRow : global::System.Data.DataRow {
        private HistoryTagsDataTable tableHistoryTags;
        
        internal HistoryTagsRow(global::System.Data.DataRowBuilder rb) : 
                base(rb) {
            this.tableHistoryTags = ((HistoryTagsDataTable)(this.Table));
        }
        
        public int TAGID {
            get {
                try {
                    return ((int)(this[this.tableHistoryTags.TAGIDColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'TAGID\' in table \'HistoryTags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableHistoryTags.TAGIDColumn] = value;
            }
        }
        
        public System.DateTime AtTime {
            get {
                try {
                    return ((global::System.DateTime)(this[this.tableHistoryTags.AtTimeColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'AtTime\' in table \'HistoryTags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableHistoryTags.AtTimeColumn] = value;
            }
        }
        
        public float FlValue {
            get {
                try {
                    return ((float)(this[this.tableHistoryTags.FlValueColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'FlValue\' in table \'HistoryTags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableHistoryTags.FlValueColumn] = value;
            }
        }
        
        public byte PtType {
            get {
                try {
                    return ((byte)(this[this.tableHistoryTags.PtTypeColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'PtType\' in table \'HistoryTags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableHistoryTags.PtTypeColumn] = value;
            }
        }
        
        public int PtQuality {
            get {
                try {
                    return ((int)(this[this.tableHistoryTags.PtQualityColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'PtQuality\' in table \'HistoryTags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableHistoryTags.PtQualityColumn] = value;
            }
        }

        public float FlValuePrev {
            get {
                try {
                    return ((float)(this[this.tableHistoryTags.FlValuePrevColumn]));
                }
                catch (global::System.InvalidCastException e) {
                    throw new global::System.Data.StrongTypingException("The value for column \'FlValuePrev\' in table \'HistoryTags\' is DBNull.", e);
                }
            }
            set {
                this[this.tableHistoryTags.FlValuePrevColumn] = value;
            }
        }
        
        public bool IsTAGIDNull() {
            return this.IsNull(this.tableHistoryTags.TAGIDColumn);
        }
        
        public void SetTAGIDNull() {
            this[this.tableHistoryTags.TAGIDColumn] = global::System.Convert.DBNull;
        }
        
        public bool IsAtTimeNull() {
            return this.IsNull(this.tableHistoryTags.AtTimeColumn);
        }
        
        public void SetAtTimeNull() {
            this[this.tableHistoryTags.AtTimeColumn] = global::System.Convert.DBNull;
        }
        
        public bool IsFlValueNull() {
            return this.IsNull(this.tableHistoryTags.FlValueColumn);
        }
        
        public void SetFlValueNull() {
            this[this.tableHistoryTags.FlValueColumn] = global::System.Convert.DBNull;
        }
        
        public bool IsPtTypeNull() {
            return this.IsNull(this.tableHistoryTags.PtTypeColumn);
        }
        
        public void SetPtTypeNull() {
            this[this.tableHistoryTags.PtTypeColumn] = global::System.Convert.DBNull;
        }
        
        public bool IsPtQualityNull() {
            return this.IsNull(this.tableHistoryTags.PtQualityColumn);
        }
        
        public void SetPtQualityNull() {
            this[this.tableHistoryTags.PtQualityColumn] = global::System.Convert.DBNull;
        }

        public bool IsFlValuePrevNull() {
            return this.IsNull(this.tableHistoryTags.FlValuePrevColumn);
        }
        
        public void SetFlValuePrevNull() {
            this[this.tableHistoryTags.FlValuePrevColumn] = global::System.Convert.DBNull;
        }
    }
}

#pragma warning restore 1591
