using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Xml;

namespace CalnoDor.BOF {
    /// <summary>
    /// Custom IComparer to compare FieldMaster objects by category, then order number and then field name.
    /// Used below by TableMaster.GetFieldList().
    /// </summary>
    public class FieldMasterComparer : System.Collections.IComparer {
        /// <summary>
        /// Orders by Category, then OrderNumber, then FieldName, so fields with equal category and
        /// order number still sort in a stable, repeatable way. Both arguments must be FieldMaster
        /// objects, since "as" yields null for anything else and the next line would throw.
        /// </summary>
        public int Compare(Object x, Object y) {
            int result = String.Compare((x as FieldMaster).Category, (y as FieldMaster).Category);
            if (result == 0) {
                // Subtraction gives the sign of the order: 3 - 7 = -4 puts 3 first. This assumes
                // order numbers are small enough that the difference cannot overflow int.
                result = (x as FieldMaster).OrderNumber - (y as FieldMaster).OrderNumber;
                if (result == 0) {
                    result = String.Compare((x as FieldMaster).FieldName, (y as FieldMaster).FieldName);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Exposes one FieldMaster of a BusinessObject to property grids. Every member falls back to
    /// the base or a default while FieldMaster is unset, so the descriptor must be given its
    /// FieldMaster before it is used for real values.
    /// </summary>
    public class BusinessObjectFieldPropertyDescriptor : System.ComponentModel.PropertyDescriptor {
        private FieldMaster _FieldMaster = null;
        public BusinessObjectFieldPropertyDescriptor(string name, System.Attribute[] attrs)
            : base(name, attrs) {
        }

        public FieldMaster FieldMaster {
            get { return _FieldMaster; }
            set { _FieldMaster = value; }
        }

        public override Type ComponentType {
            get {
                return typeof(BusinessObject);
            }
        }

        public override string Description {
            get {
                if (_FieldMaster != null)
                    return _FieldMaster.Description;
                return base.Description;
            }
        }

        public override string DisplayName {
            get {
                if (_FieldMaster != null)
                    return _FieldMaster.DisplayName;
                return base.DisplayName;
            }
        }

        public override bool IsBrowsable {
            get {
                // A field shows when its edit style is not Hidden and its Hidden flag is not
                // true. Changing this changes which fields appear in editors.
                if (_FieldMaster != null)
                    return (_FieldMaster.EditStyle != FieldEditStyle.Hidden && _FieldMaster.Hidden != true);
                return base.IsBrowsable;
            }
        }

        public override bool IsReadOnly {
            get {
                // Only a Normal field type with a Normal edit style can be edited. Any other
                // combination, and a descriptor with no FieldMaster, is read-only.
                if (_FieldMaster != null)
                    return !((_FieldMaster.FieldType == CalnoDor.BOF.FieldType.Normal) && (_FieldMaster.EditStyle == FieldEditStyle.Normal));
                return true;
            }
        }

        public override string Name {
            get {
                if (_FieldMaster != null)
                    return _FieldMaster.FieldName;
                return base.Name;
            }
        }

        public override Type PropertyType {
            get {
                if (_FieldMaster != null)
                    return _FieldMaster.GetValueType();
                return null;
            }
        }

        public override void AddValueChanged(object component, EventHandler handler) {
            if (_FieldMaster != null) {
                // The component must be a BusinessObject with a field named after FieldName, or
                // this dereference throws. The handler is wired to that field's ValueChanged so
                // the grid refreshes when the value changes.
                BusinessObjectField Field = (component as BusinessObject).Fields[_FieldMaster.FieldName];
                Field.ValueChanged += handler;
            }
        }

        /// <summary>
        /// Reset is always offered, even when no FieldMaster is set, in which case SetValue does
        /// nothing.
        /// </summary>
        public override bool CanResetValue(object component) {
            return true;
        }

        public override object GetValue(object component) {
            if (_FieldMaster != null)
                return (component as BusinessObject).Fields[_FieldMaster.FieldName].Value;
            return null;
        }

        public override void RemoveValueChanged(object component, EventHandler handler) {
            if (_FieldMaster != null) {
                BusinessObjectField Field = (component as BusinessObject).Fields[_FieldMaster.FieldName];
                Field.ValueChanged -= handler;
            }
        }

        public override void SetValue(object component, object value) {
            if (_FieldMaster != null) {
                // A bool field never receives null or DBNull. A clear or reset on a bool stores
                // false instead.
                if (_FieldMaster.DataType == FieldDataType.Bool) {
                    if (value == DBNull.Value || value == null) {
                        value = false;
                    }
                }
                (component as BusinessObject).Fields[_FieldMaster.FieldName].Value = value;
            }
        }

        public override bool ShouldSerializeValue(object component) {
            return true;
        }

        public override void ResetValue(object component) {
            // Reset goes through SetValue, so a bool resets to false and other types to null.
            SetValue(component, null);
        }
        public override string Category {
            get {
                if (_FieldMaster != null)
                    return _FieldMaster.Category;
                return base.Category;
            }
        }
    }

    /// <summary>
    /// Stores everything about a format style.
    /// There is an instance for each format style in the application.
    /// </summary>
    public class FormatStyle {
        #region member variables
        private string _FormatStyleName;
        private string _Description;
        private string _Font;
        private int _FontSize;
        private int _ForeColor;
        private int _BackColor;
        private bool _Bold;
        private bool _Italic;
        private bool _Underline;
        private bool _Strikeout;
        private FormatStyleVAlignment _VAlignment;
        private FormatStyleHAlignment _HAlignment;
        #endregion

        #region properties
        public string FormatStyleName {
            get { return _FormatStyleName; }
            set { _FormatStyleName = value; }
        }
        public string Description {
            get { return _Description; }
            set { _Description = value; }
        }
        public string Font {
            get { return _Font; }
            set { _Font = value; }
        }
        public int FontSize {
            get { return _FontSize; }
            set { _FontSize = value; }
        }
        public int ForeColor {
            get { return _ForeColor; }
            set { _ForeColor = value; }
        }
        public int BackColor {
            get { return _BackColor; }
            set { _BackColor = value; }
        }
        public bool Bold {
            get { return _Bold; }
            set { _Bold = value; }
        }
        public bool Italic {
            get { return _Italic; }
            set { _Italic = value; }
        }
        public bool Underline {
            get { return _Underline; }
            set { _Underline = value; }
        }
        public bool Strikeout {
            get { return _Strikeout; }
            set { _Strikeout = value; }
        }
        public FormatStyleVAlignment VAlignment {
            get { return _VAlignment; }
            set { _VAlignment = value; }
        }
        public FormatStyleHAlignment HAlignment {
            get { return _HAlignment; }
            set { _HAlignment = value; }
        }
        #endregion

        /// <summary>
        /// Sets the attributes of this object given a BusinessObject
        /// that represents a FormatStyle.  Calls to this method always
        /// involve an instance of the FormatStyle object.  This does a lot
        /// of assignment from the fstyle object.
        /// </summary>
        /// <param name="fstyle">A BusinessObject containing format style info (sys_format_style table)</param>
        public void AssignFromBusinessObject(BusinessObject fstyle) {
            // A missing value takes a default: BackColor -1, ForeColor -16777216, FontSize 8, font
            // "Tahoma", and false for the flags. A non-null value must already be boxed as the
            // exact type (int, bool or string), or the unboxing cast throws.
            this.BackColor = fstyle["BACK_COLOR"].Value == null ? -1 : (int)fstyle["BACK_COLOR"].Value;
            this.ForeColor = fstyle["FORE_COLOR"].Value == null ? -16777216 : (int)fstyle["FORE_COLOR"].Value;
            this.Bold = fstyle["FONT_BOLD"].Value == null ? false : (bool)fstyle["FONT_BOLD"].Value;
            this.Italic = fstyle["FONT_ITALIC"].Value == null ? false : (bool)fstyle["FONT_ITALIC"].Value;
            this.Underline = fstyle["FONT_UNDERLINE"].Value == null ? false : (bool)fstyle["FONT_UNDERLINE"].Value;
            this.Strikeout = fstyle["FONT_STRIKEOUT"].Value == null ? false : (bool)fstyle["FONT_STRIKEOUT"].Value;
            this.FontSize = fstyle["FONT_SIZE"].Value == null ? 8 : (int)fstyle["FONT_SIZE"].Value;
            // Name and description are copied as they are and may be null. Only the font falls
            // back to a default.
            this.FormatStyleName = (string)fstyle["FORMAT_STYLE_NAME"].Value;
            this.Description = (string)fstyle["DESCRIPTION"].Value;
            this.Font = (string)(fstyle["FONT"].Value == null ? "Tahoma" : fstyle["FONT"].Value);
            // Matching is case-insensitive. An unknown or missing value falls to Middle vertically
            // and Left horizontally.
            string align = (string)(fstyle["VALIGNMENT"].Value == null ? String.Empty : fstyle["VALIGNMENT"].Value);
            if (align.ToUpper() == "TOP") {
                this.VAlignment = FormatStyleVAlignment.Top;
            } else if (align.ToUpper() == "BOTTOM") {
                this.VAlignment = FormatStyleVAlignment.Bottom;
            } else {
                this.VAlignment = FormatStyleVAlignment.Middle;
            }
            align = (string)(fstyle["HALIGNMENT"].Value == null ? String.Empty : fstyle["HALIGNMENT"].Value);
            if (align.ToUpper() == "CENTER") {
                this.HAlignment = FormatStyleHAlignment.Center;
            } else if (align.ToUpper() == "RIGHT") {
                this.HAlignment = FormatStyleHAlignment.Right;
            } else {
                this.HAlignment = FormatStyleHAlignment.Left;
            }
        }
    }
    #region CollectionHelper
    /// <summary>
    /// Wrapper around HashTable that provides simpler type
    /// safety and easier casting.  Implements IDictionary so it can be serialized.
    /// </summary>
    [Serializable()]
    public class HashtableCollection : System.Collections.IDictionary, System.ICloneable {
        /// <summary>
        /// Protected so the typed subclasses below can read and write the same table directly.
        /// </summary>
        protected Hashtable innerHash;

        public HashtableCollection() {
            innerHash = new Hashtable();
        }
        /// <summary>
        /// The copy has its own table, but the values themselves are not copied, so both
        /// collections refer to the same objects.
        /// </summary>
        public HashtableCollection(HashtableCollection original) {
            innerHash = new Hashtable(original.innerHash);
        }
        public HashtableCollection(IDictionary dictionary) {
            innerHash = new Hashtable(dictionary);
        }

        public HashtableCollection(int capacity) {
            innerHash = new Hashtable(capacity);
        }
        public HashtableCollection(IDictionary dictionary, float loadFactor) {
            innerHash = new Hashtable(dictionary, loadFactor);
        }
        public HashtableCollection(IHashCodeProvider codeProvider, IComparer comparer) {
            innerHash = new Hashtable(codeProvider, comparer);
        }
        public HashtableCollection(int capacity, int loadFactor) {
            innerHash = new Hashtable(capacity, loadFactor);
        }
        public HashtableCollection(IDictionary dictionary, IHashCodeProvider codeProvider, IComparer comparer) {
            innerHash = new Hashtable(dictionary, codeProvider, comparer);
        }
        public HashtableCollection(int capacity, IHashCodeProvider codeProvider, IComparer comparer) {
            innerHash = new Hashtable(capacity, codeProvider, comparer);
        }
        public HashtableCollection(IDictionary dictionary, float loadFactor, IHashCodeProvider codeProvider, IComparer comparer) {
            innerHash = new Hashtable(dictionary, loadFactor, codeProvider, comparer);
        }
        public HashtableCollection(int capacity, float loadFactor, IHashCodeProvider codeProvider, IComparer comparer) {
            innerHash = new Hashtable(capacity, loadFactor, codeProvider, comparer);
        }

        #region Type-safe + Static + Enumeration

        /// <summary>
        /// The typed enumerator is returned here. The explicit interface versions below hand back
        /// the same kind of enumerator.
        /// </summary>
        public HashtableCollectionEnumerator GetEnumerator() {
            return new HashtableCollectionEnumerator(this);
        }

        System.Collections.IDictionaryEnumerator System.Collections.IDictionary.GetEnumerator() {
            return new HashtableCollectionEnumerator(this);
        }

        #endregion
        #region IDictionary wrappers

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// type safe version of removal
        /// </summary>
        /// <param name="key"></param>
        public void Remove(string key) {
            innerHash.Remove(key);
        }

        /// <summary>
        /// The interface members cast keys to string, so a non-string key throws
        /// InvalidCastException instead of being stored.
        /// </summary>
        void System.Collections.IDictionary.Remove(object key) {
            Remove((string)key);
        }

        /// <summary>
        /// type safe version of contains
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Contains(string key) {
            return innerHash.Contains(key);
        }

        bool System.Collections.IDictionary.Contains(object key) {
            return Contains((string)key);
        }

        public void Clear() {
            innerHash.Clear();
        }

        /// <summary>
        /// type safe version of add
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void Add(string key, object value) {
            // Hashtable.Add throws on a duplicate or null key. The indexer setter below replaces
            // an existing entry instead.
            innerHash.Add(key, value);
        }

        void System.Collections.IDictionary.Add(object key, object value) {
            Add((string)key, value);
        }

        public bool IsReadOnly {
            get {
                return innerHash.IsReadOnly;
            }
        }

        /// <summary>
        /// type safe version of item accessor
        /// </summary>
        public object this[string key] {
            get {
                // A missing key gives null, not an exception.
                return innerHash[key];
            }
            set {
                innerHash[key] = value;
            }
        }

        object System.Collections.IDictionary.this[object key] {
            get {
                return this[(string)key];
            }
            set {
                this[(string)key] = value;
            }
        }

        public System.Collections.ICollection Values {
            get {
                return innerHash.Values;
            }
        }

        /// <summary>
        /// type safe version of keys
        /// </summary>
        public ICollection Keys {
            get {
                return innerHash.Keys;
            }
        }

        public bool IsFixedSize {
            get {
                return innerHash.IsFixedSize;
            }
        }

        /// <summary>
        /// type safe version of CopyTo
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public void CopyTo(Array array, int index) {
            innerHash.CopyTo(array, index);
        }

        #endregion
        #region ICollection Wrappers

        public bool IsSynchronized {
            get {
                return innerHash.IsSynchronized;
            }
        }

        /// <summary>
        /// returns the number of elements in the hashtable
        /// </summary>
        public int Count {
            get {
                return innerHash.Count;
            }
        }

        public object SyncRoot {
            get {
                return innerHash.SyncRoot;
            }
        }

        /// <summary>
        /// shallow copy of the hashtable collection
        /// </summary>
        /// <returns></returns>
        public virtual HashtableCollection Clone() {
            // The copy is shallow: it has a new table, but the entries point to the same value
            // objects.
            HashtableCollection hashTabCollection = new HashtableCollection();
            hashTabCollection.innerHash = (Hashtable)innerHash.Clone();
            return hashTabCollection;
        }

        object System.ICloneable.Clone() {
            return Clone();
        }

        #endregion
        #region Non IDictionary methods

        public bool ContainsKey(string key) {
            return innerHash.ContainsKey(key);
        }

        public bool ContainsValue(object value) {
            return innerHash.ContainsValue(value);
        }

        /// <summary>
        /// Returns a thread-safe wrapper of the hash table
        /// </summary>
        /// <param name="nonSync"></param>
        /// <returns></returns>
        public static HashtableCollection Synchronized(HashtableCollection nonSync) {
            HashtableCollection hashTableCollection = new HashtableCollection();
            // The wrapper shares the original's table. Writes through either one are seen by both,
            // and only access through the wrapper is synchronized.
            hashTableCollection.innerHash = Hashtable.Synchronized(nonSync.innerHash);
            return hashTableCollection;
        }
        /// <summary>
        /// Gives code in the same assembly direct access to the table, and replacing it swaps all
        /// contents at once.
        /// </summary>
        internal Hashtable InnerHash {
            get {
                return this.innerHash;
            }
            set {
                this.innerHash = value;
            }
        }
        #endregion
    }

    [Serializable()]
    public class BusinessLogicList : HashtableCollection {
        /// <summary>
        /// Provides sanity checks (only passes actual business object BLL) and provides accessors.
        /// </summary>
        public IBusinessObjectBLL this[string key] {
            get {
                // The cast throws when the stored value is not an IBusinessObjectBLL. The setter
                // does no check, because it only accepts that type.
                return (IBusinessObjectBLL)(innerHash[key]);
            }
            set {
                innerHash[key] = value;
            }
        }
    }

    [Serializable()]
    public class BusinessObjectFactoryList : HashtableCollection {
        /// <summary>
        /// Provides sanity checks (only passes actual business object factories) and provides accessors
        /// </summary>
        public BusinessObjectFactory this[string key] {
            get {
                return (BusinessObjectFactory)(innerHash[key]);
            }
            set {
                innerHash[key] = value;
            }
        }
    }

    [Serializable()]
    public class BusinessObjectFieldList : HashtableCollection {
        public void Add(string key, BusinessObjectField value) {
            innerHash.Add(key, value);
        }
        public BusinessObjectField this[string key] {
            get {
                return (BusinessObjectField)(innerHash[key]);
            }
            set {
                innerHash[key] = value;
            }
        }
        public override HashtableCollection Clone() {
            BusinessObjectFieldList sourceHash = new BusinessObjectFieldList();
            foreach (DictionaryEntry entry in this) {
                BusinessObjectField field = (BusinessObjectField)entry.Value;
                // Each field is cloned, and each entry is keyed by its FieldMaster's FieldName
                // rather than by its original key, so the two keys are assumed to match.
                sourceHash.Add(field.FieldMaster.FieldName, (BusinessObjectField)field.Clone());
            }
            return sourceHash;
        }
    }
    #endregion
    #region TableMaster

    /// <summary>
    /// Stores table meta data, including the TableName, list of FieldMasters, 
    /// DisplayField, Display Query Tag and more.
    /// 
    /// There is an instance of this object for every Table the system manages.
    /// </summary>
    [Serializable()]
    public class TableMaster {
        #region private members
        private String _ChangedBy;
        private DateTime _ChangedOn;
        private string _ConfigureDialog;
        private string _DisplayField;
        private string _DisplayName;
        private FieldList _Fields;
        private string _KeyFields;
        private string _ParentTable;
        private string _TableName;
        private bool _UsesEditor;
        private string _Script;
        private string _ScriptPE;
        private string _ScriptPD;
        private string _OrderBy;
        private TableMasterType _TableMasterType;
        private IBOFService _Service = null;
        private bool _CascadeDeleteChildren;
        private string _DisplayQueryTagName;
        private CategoryDisplayStyle _CategoryDisplayStyle;
        private int _MaxRowsLimit;
        private bool _Browseable;
        private StringCollection _KeyFieldCollection = null;
        #endregion
        /// <summary>
        /// Simple constructor that instanciates new objects.
        /// </summary>
        public TableMaster() {
            // Fields starts empty. The key list is parsed lazily by ParseKeyFields.
            _Fields = new FieldList();
            _TableMasterType = TableMasterType.TableMaster;
            _KeyFieldCollection = null;
        }

        #region properties
        /// <summary>
        /// a reference back to the service object so we can access shared static stuff
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public IBOFService Service {
            get {
                return _Service;
            }
            set {
                _Service = value;
            }
        }
        public static IBOFService DefaultService {
            get {
                return _DefaultService;
            }

            set {
                _DefaultService = value;
            }
        }

        /// <summary>
        /// Shared across all tables. Instances use their own Service instead.
        /// </summary>
        private static IBOFService _DefaultService = null;
        public String ChangedBy {
            get { return _ChangedBy; }
            set { _ChangedBy = value; }
        }
        public DateTime ChangedOn {
            get { return _ChangedOn; }
            set { _ChangedOn = value; }
        }
        /// <summary>
        /// Tells the system what form to use when editing an object in this table.
        /// </summary>
        public string ConfigureDialog {
            get { return _ConfigureDialog; }
            set { _ConfigureDialog = value; }
        }

        /// <summary>
        /// The field used to represent this TableMaster synthetically.
        /// Used by PickLists showing lists of tables or Object Sets
        /// in the pick list,
        /// </summary>
        public string DisplayField {
            get { return _DisplayField; }
            set { _DisplayField = value; }
        }
        public string DisplayName {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        public FieldList Fields {
            get { return _Fields; }
        }
        public string KeyFields {
            get { return _KeyFields; }
            // Setting KeyFields clears the cached parse so the next ParseKeyFields call reads the
            // new value.
            set { _KeyFields = value; _KeyFieldCollection = null; }
        }

        public string ParentTable {
            get { return _ParentTable; }
            set { _ParentTable = value; }
        }
        public string TableName {
            get { return _TableName; }
            set { _TableName = value; }
        }
        public string TableAlias {
            get {
                // Keeps only the text after the last dot: "dbo.ORDERS" becomes "ORDERS". A name
                // with no dot is returned whole. TableName must not be null.
                int dot = _TableName.LastIndexOf('.');
                if (dot == -1)
                    return _TableName;
                else
                    return _TableName.Substring(dot + 1, _TableName.Length - dot - 1);
            }
        }
        public bool UsesEditor {
            get { return _UsesEditor; }
            set { _UsesEditor = value; }
        }
        /// <summary>
        /// Gets the fields in the order in which they should be displayed in the record editor - by Category, order number and then field name
        /// </summary>
        /// <returns>
        /// ArrayList containing FieldMaster objects that are ordered according to the enclosed comparer, then in sorted order.
        /// </returns>
        public System.Collections.ArrayList GetFieldList() {
            // Copies the fields into a list so they can be sorted, because the underlying hash
            // order is not defined.
            System.Collections.ArrayList arList = new System.Collections.ArrayList();
            foreach (DictionaryEntry entry in Fields) {
                arList.Add(entry.Value);
            }
            FieldMasterComparer comparer = new FieldMasterComparer();
            arList.Sort(comparer);
            return arList;
        }

        /// <summary>
        /// Master (per table per user) script to be used for all operations.  
        /// In theory, this could be replaced by more specialized versions for individual classses
        /// of operations.
        /// </summary>
        public string Script {
            get { return _Script;}
            set { _Script = value; }
        }
        public string ScriptPE {
            get { return _ScriptPE; }
            set { _ScriptPE = value; }
        }
        public string ScriptPD {
            get { return _ScriptPD; }
            set { _ScriptPD = value; }
        }

        public bool CascadeDeleteChildren {
            get { return _CascadeDeleteChildren; }
            set { _CascadeDeleteChildren = value; }
        }
        public TableMasterType TableMasterType {
            get { return _TableMasterType; }
            set { _TableMasterType = value; }
        }

        /// <summary>
        /// holds a where statement to filter records
        /// </summary>
        public string OrderBy {
            get { return _OrderBy; }
            set { _OrderBy = value; }
        }
        public string DisplayQueryTagName {
            get { return _DisplayQueryTagName; }
            set { _DisplayQueryTagName = value; }
        }
        public CategoryDisplayStyle CategoryDisplayStyle {
            get { return _CategoryDisplayStyle; }
            set { _CategoryDisplayStyle = value; }
        }
        public int MaxRowsLimit {
            get { return _MaxRowsLimit; }
            set { _MaxRowsLimit = value; }
        }
        /// <summary>
        /// If this is an internal table you don't want the user to see or a utility 
        /// table set this to false.  If you want it to show up in the list of object types
        /// choose true to allow it to show up, access child tables in the Chil Browser, etc.
        /// </summary>
        public bool Browseable {
            get { return _Browseable; }
            set { _Browseable = value; }
        }
        #endregion
        /// <summary>
        /// Determines if this table has categories on any of its FieldMasters
        /// </summary>
        /// <returns>True if this table has any categoies</returns>
        public bool HasCategories() {
            bool hasCategory = false;
            foreach (FieldMaster fm in Fields.Values) {
                // Null and empty categories both count as no category.
                hasCategory |= (fm.Category != null && fm.Category.Length > 0);
            }
            return hasCategory;
        }

        /// <summary>
        /// A little high level utility to manage the different styles of key fields.
        /// You can have composite keys, single field keys, and multiple keys in this structure.
        /// </summary>
        /// <returns>A collection of string field names</returns>
        public StringCollection ParseKeyFields() {
            // The result is cached until KeyFields is set again. Callers share the returned
            // collection, so changing it changes the cache.
            if (_KeyFieldCollection != null)
                return _KeyFieldCollection;
            StringCollection parsedFields = new StringCollection();
            string currentField = "";
            string keyFieldSpec = KeyFields;
            // Spaces are removed and ";" is treated like ",". For example, "ID; CODE ,NAME"
            // becomes ID, CODE, NAME. Empty items, as in "A,,B", are skipped. KeyFields must not
            // be null.
            keyFieldSpec = keyFieldSpec.Replace(" ", ""); // remove all spaces
            keyFieldSpec = keyFieldSpec.Replace(";", ",");
            for (int i = 0; i < keyFieldSpec.Length; i++) {
                if (keyFieldSpec[i] == ',') {
                    if (currentField != "") {
                        parsedFields.Add(currentField);
                    }
                    currentField = "";
                }
                else {
                    currentField += keyFieldSpec[i];
                }
            }
            if (currentField != "") {
                parsedFields.Add(currentField.Trim());
            }
            _KeyFieldCollection = parsedFields;
            return parsedFields;
        }

        #region Utility Methods

        /// <summary>
        /// This gets the script for this business rule for this table.
        /// </summary>
        /// <returns>
        /// Any value returned here should be checked since it can be null for no value
        /// or a String, Integer, Boolean, or other object as defined in an example.
        /// </returns>
        public object RunEventScript(string eventName) {
            return RunEventScript(eventName, null);
        }
        /// <summary>
        /// This runs a script on an event
        /// </summary>
        /// <returns>
        /// Any value returned here should be checked since it can be null for no value
        /// or a String, Integer, Boolean, or other object as defined in an example.
        /// </returns>
        public object RunEventScript(string eventName, params object[] Parameters) {
            // The script runs only when its text contains the event name, compared
            // case-insensitively, at a position greater than 0, so a name found at the very start
            // of the script does not count. Otherwise the result is null.
            if (this.Script != null && this.Script.Trim() != "" &&
                    this.Script.ToUpper().IndexOf(eventName.ToUpper()) > 0) {
                // Service must be set here. DefaultService is not used as a fallback.
                ScriptSite scriptSite = Service.GetScriptSite(this);
                return scriptSite.Run(this, eventName, Parameters);
            }
            else {
                return null;
            }
        }
        /// <summary>
        /// If this table references itself somehow, returns that reference.
        /// </summary>
        /// <returns>FieldMaster referring to self, or null if one did not exist</returns>
        public FieldMaster GetSelfReference() {
            FieldMaster retVal = null;
            foreach (FieldMaster fm in Fields.Values) {
                // Compares by reference, so only the same TableMaster instance counts as a
                // self-link.
                if (fm.LinkTable == this) {
                    retVal = fm;
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Returns the first FieldMaster that tells us about a foreign key to the given fkTable.
        /// Uses the table primary keys to determine if a field is actually a primary field that should be
        /// favored over others.
        /// </summary>
        /// <param name="fkTable">Any TableMaster that this table has a foreign key to.</param>
        /// <returns>the first FieldMaster that describes a link to fkTable</returns>
        public FieldMaster GetForeignKey(TableMaster fkTable) {
            FieldMaster retVal = null;
            foreach (FieldMaster fm in Fields.Values) {
                // A link field that is also one of this table's key fields replaces any earlier
                // match. Otherwise the first matching field kept. If several key fields match, the
                // last one wins.
                if (fm.LinkTable == fkTable) {
                    // If the field we find is a composite prim key field, then it is always the best answer.
                    // Otherwise we might have an optional when looking for a required foreign key relationship
                    if (retVal == null || ParseKeyFields().IndexOf(fm.FieldName) > -1) {
                        retVal = fm;
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Looks for any TableMasters that have foreign keys to this table.
        /// </summary>
        /// <returns>An array of TableMasters that have FKs to this TableMaster.</returns>
        public TableMaster[] GetChildren() {
            return GetChildren(true);
        }
        public TableMaster[] GetChildren(bool browseableOnly) {
            // first check for a custom get children routine
            object scriptResult = RunEventScript("GetChildrenTableMasters");

            if (scriptResult != null) { // returns null or correct type always
                TableMaster[] tm = scriptResult as TableMaster[];
                // When the script returns a non-null result that is not a TableMaster array, or
                // whose first item is null, no children are reported. An empty array would throw
                // on tm[0].
                if (tm == null || tm[0] == null) {
                    return null;
                }
                else if (browseableOnly) {
                    ArrayList browseable = new ArrayList();
                    for (int i = 0; i < tm.Length; i++) {
                        // Filtering through an ArrayList gives an exact-size array of only the
                        // browseable tables.
                        if (tm[i].Browseable == true)
                            browseable.Add(tm[i]);
                    }
                    tm = (TableMaster[])browseable.ToArray(typeof(TableMaster));
                    return tm;
                }
                else {
                return (TableMaster[])scriptResult;
                }
            }
            // if there is no custom getChildren
            ArrayList children = new ArrayList();
            // This is a full scan of every field of every table, checking for links to this
            // instance. The Contains check stops a table with several links here from being listed
            // twice.
            foreach (TableMaster tm in Service.Tables.Values) {
                foreach (FieldMaster fm in tm.Fields.Values) {
                    if (fm.LinkTable == this) {
                        if (!children.Contains(tm)) {
                            if (tm.Browseable || browseableOnly == false)
                                children.Add(tm);
                        }
                    }
                }
            }
            return (TableMaster[])children.ToArray(typeof(TableMaster));
        }
        #endregion

        #region Sql Generate methods
        /// <summary>
        /// Looks at the fields on the QueryTag that aren't null and returns objects that are formatted into a SQL 
        /// WHERE condition, without the word WHERE.
        /// </summary>
        /// <param name="queryTag">A BusinessObject of a QueryTag.  Where conditions are generated based on the raw values after data conversions.  Get the values from the user interface and try to put them into the QueryTag, this will always generate valid SQL.</param>
        /// <param name="whereStatement">Where conditions based on the QueryTag values are generated based on the raw values after data conversions.  Just get the values from the user interface and try to put them into the QueryTag, this will always generate valid SQL.</param>
        /// <param name="whereParameters">The paraeters to go with the Where statement.  This is in case there are ? placeholders in the generated where condition.</param>
        public static void GenerateQueryTagWhereCondition(BusinessObject queryTag, out string whereStatement, out object[] whereParameters) {
            whereStatement = "";
            ArrayList values = new ArrayList();
            foreach (BusinessObjectField field in queryTag.Fields.Values) {
                // Fields that are null or render as empty text put no condition into the filter.
                // Every condition is joined with AND.
                if (field.Value != null && field.Value.ToString() != String.Empty) {
                    // Any operator that contains "IN" anywhere, compared case-insensitively, takes
                    // the list path, as does any multi-select field.
                    if (field.FieldMaster.QueryOperation.ToUpper().IndexOf("IN") > -1 || field.FieldMaster.MultiSelect) {
                        if (field.FieldMaster.MultiSelect) {
                            // A multi-select value must be an object array. An empty array loses
                            // its "(" to the Substring and gives invalid SQL.
                            object[] selectedValues = (object[])field.Value;
                            whereStatement += field.FieldMaster.QueryField + " in (";
                            for (int loop = 0; loop < selectedValues.Length; loop++) {
                                whereStatement += "?,";
                                values.Add(selectedValues[loop]);
                            }
                            // Replaces the final "," with ")". For example, three values give "F
                            // in (?,?,?) AND ".
                            whereStatement = whereStatement.Substring(0, whereStatement.Length - 1) + ") AND ";
                        } else {
                            whereStatement += field.FieldMaster.QueryField + " " + field.FieldMaster.QueryOperation + " (" + BindListValues(field.Value, values) + ") AND ";
                        }
                    } else {
                        whereStatement += field.FieldMaster.QueryField + " " + field.FieldMaster.QueryOperation + " ? AND ";
                        values.Add(field.Value);
                    }
                }
            }
            // Removes the trailing "AND " but keeps the space before it, so "A = ? AND " becomes
            // "A = ? ".
            if (whereStatement.Length > 4)
                whereStatement = whereStatement.Substring(0, whereStatement.Length - 4);

            // if table has an Orderby set then use this
            if (queryTag.TableMaster.OrderBy != null && queryTag.TableMaster.OrderBy.Trim() != string.Empty) {
                // A non-empty OrderBy replaces the whole generated condition, but the parameters
                // collected above are still returned with it.
                whereStatement = queryTag.TableMaster.OrderBy;
            }
            // A script result takes priority over both the generated condition and OrderBy. The
            // parameters are left unchanged.
            string customWhereStatement = (string)queryTag.RunEventScript("GenerateQueryTagWhereCondition");
            if (customWhereStatement != null) {
                whereStatement = customWhereStatement;
            }
            whereParameters = values.ToArray();
        }

        /// <summary>
        /// Adds the items of a comma separated list value as parameters and returns the matching ? placeholders.
        /// </summary>
        public static string BindListValues(object value, ArrayList values) {
            // A non-string value is bound as a single parameter.
            string text = value as string;
            if (text == null) {
                values.Add(value);
                return "?";
            }
            string placeholders = "";
            foreach (string part in text.Split(',')) {
                string item = part.Trim();
                // Removes surrounding single quotes and turns doubled quotes back into single
                // ones: "'O''Brien'" is bound as O'Brien. Every item, including an empty one, gets
                // its own "?".
                if (item.Length >= 2 && item[0] == '\'' && item[item.Length - 1] == '\'') {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                if (placeholders.Length > 0) {
                    placeholders += ",";
                }
                placeholders += "?";
                values.Add(item);
            }
            return placeholders;
        }

        /// <summary>
        /// Generate a proper INNER JOIN condition (WHERE condition) for the given joinedTables
        /// </summary>
        /// <param name="joinedTables">the string names of tables to join with (all keys are assumed)</param>
        /// <returns>An INNER JOIN SQL string with tables that have appropriate foreign key relationships.</returns>
        public string GenerateInnerJoinCondition(string[] joinedTables) {
            string sql = "";
            for (int i = 0; i < joinedTables.Length; i++) {
                // Each name must be in Service.Tables. A missing one gives null, and the next
                // lines throw.
                TableMaster tm = Service.Tables[joinedTables[i]];
                FieldMaster fm = GetForeignKey(tm);
                if (fm == null) {
                    throw new Exception("Tables " + ObjectSpacesRepository.ConvertRepositoryTableName(this.TableName) + " and " + ObjectSpacesRepository.ConvertRepositoryTableName(tm.TableName) + " are not linked ");
                }
                if (i != 0) {
                    sql += " AND ";
                }
                // The left side uses the raw TableName and the right side the converted name. Only
                // the first key field of the joined table is used, so composite keys join on one
                // column.
                sql += TableName + "." + fm.FieldName + " = " + ObjectSpacesRepository.ConvertRepositoryTableName(tm.TableName) + "." + tm.ParseKeyFields()[0];
            }
            return sql;
        }

        /// <summary>
        /// Generate a proper INNER JOIN condition (WHERE condition) for the given joinedTables
        /// </summary>
        /// <param name="joinedTables">the string names of tables to join with (all keys are assumed)</param>
        /// <param name="selectedFields">fields on this table that we need to use for the forign keys.</param>
        /// <returns>An INNER JOIN SQL string with tables that have appropriate foreign key relationships.</returns>
        public string GenerateInnerJoinCondition(string[] joinedTables, string[] selectedFields) {
            // When no fields are chosen, this falls back to the automatic foreign-key lookup.
            if (selectedFields == null) {
                return GenerateInnerJoinCondition(joinedTables);
            }
            string sql = "";
            // Tracks the fields already used so that two joins to the same table use different
            // link fields when the caller names several.
            StringCollection usedFKFields = new StringCollection();
            for (int i = 0; i < joinedTables.Length; i++) {
                TableMaster tm = Service.Tables[joinedTables[i]];
                FieldMaster fm = null;
                int j = 0;
                // look for a selected field that the user gave us
                for (j = 0; j < selectedFields.Length; j++) {
                    if (Fields.Contains(selectedFields[j]) && Fields[selectedFields[j]].LinkTable == tm && usedFKFields.Contains(Fields[selectedFields[j]].FieldName) == false) {
                        fm = Fields[selectedFields[j]]; // we found a matching selected field
                        usedFKFields.Add(fm.FieldName);
                        break;
                    }
                }
                // if you can't find one by their request, look for a good one
                if (fm == null) {
                    // The fallback does not check usedFKFields, so it can reuse a field already
                    // taken by an earlier join.
                    fm = GetForeignKey(tm);
                }
                // if still null, then make an exception
                if (fm == null) {
                    throw new Exception("Tables " + TableName + " and " + tm.TableName + " are not linked ");
                }
                if (i != 0) {
                    sql += " AND ";
                }
                // Unlike the overload above, both sides here use the converted table name.
                sql += ObjectSpacesRepository.ConvertRepositoryTableName(TableName) + "." + fm.FieldName + " = " + ObjectSpacesRepository.ConvertRepositoryTableName(tm.TableName) + "." + tm.ParseKeyFields()[0];
            }
            usedFKFields.Clear();
            return sql;
        }
        #endregion
    }

    #endregion
}
