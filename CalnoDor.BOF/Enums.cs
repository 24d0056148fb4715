using System;

namespace CalnoDor.BOF
{
	/// <summary>
	/// Data type of a field. The repository stores it as text (see FieldMaster.GetFieldDataType),
	/// so the numbers are free; names of one type share one value.
	/// </summary>
	public enum FieldDataType
	{
		String = 0,
		WideString = 1,
		Char = 2,
		WideChar = 3,
		Text = 4,
		WideText = 5,
		Decimal = 6,
		Float = 7,
		Double = 8,
		Integer = 9,
		Identity = 10,
		AutoIncrement = 11,
		Date = 12,
		Bool = 13,
		Guid = 14,
		Binary = 15,
		BLOB = 16,
		Image = 17,
		SmallInt = 18,
		TinyInt = 19,
		bDateTime = 20,
		bTime = 21,
		LinkedField = 22,
		Hyperlink = 23,
		Select = 24,
		Processor = 25,

		VarChar = String,
		NVarChar = WideString,
		VarWChar = WideString,
		FixedString = WideString,
		NChar = WideChar,
		WChar = WideChar,
		NText = WideText,
		WText = WideText,
		Memo = WideText,
		bFormattedText = Text,
		Numeric = Decimal,
		Number = Decimal,
		bDecimal = Decimal,
		bFloat = Float,
		Money = Double,
		Currency = Double,
		bDouble = Double,
		Int = Integer,
		bLong = Integer,
		Sequence = Identity,
		RecordVersion = AutoIncrement,
		DateTime = Date,
		TimeStamp = Date,
		bDate = Date,
		Boolean = Bool,
		Bit = Bool,
		bBoolean = Bool,
		GUID = Guid,
		UniqueIdentifier = Guid,
		Blob = Binary,
		Picture = Binary,
		bObject = Binary
	}

	/// <summary>
	/// Stored in FIELD_TYPE. Regular fields are read and written, calculated fields are only read
	/// (or computed by OnCalculate), client only fields never reach the database.
	/// </summary>
	public enum FieldType
	{
		Normal = 0,
		Calculated = 1,
		ClientOnly = 2,
		Autoincrement = 3,
		BinaryData = 4,

		Regular = Normal,
		TableField = Normal,
		TextBox = Normal,
		Computed = Calculated
	}

	/// <summary>
	/// Values written to FIELD_TYPE for columns taken over from a database table.
	/// </summary>
	public enum FIELD_TYPEEnum
	{
		eNormal = (int)FieldType.Normal,
		eReadOnly = (int)FieldType.Calculated
	}

	/// <summary>
	/// Stored in EDIT_STYLE.
	/// </summary>
	public enum FieldEditStyle
	{
		Normal = 0,
		Hidden = 1,
		NoEdit = 2,
		Dropdown = 3,

		AllEdit = Normal,
		NotVisible = Hidden,
		ReadOnly = NoEdit,
		NotEditable = NoEdit,
		NoDataEdit = NoEdit,
		List = NoEdit
	}

	/// <summary>
	/// Stored in EDITOR_TYPE; when that is empty USES_LIST_DIALOG (0 or 1) is taken instead.
	/// </summary>
	public enum FieldEditControlType
	{
		Normal = 0,
		ListDialog = 1,
		HTML = 2,
		OLE = 3,
		RTF = 4,
		File = 5,
		Folder = 6,
		Password = 7,
		ColorPicker = 8,
		FastForward = 9,
		NextFile = 10,
		PrevFile = 11,
		SelectPicture = 12
	}

	/// <summary>
	/// Stored in CATEGORY_DISPLAY_STYLE.
	/// </summary>
	public enum CategoryDisplayStyle
	{
		GroupBox = 0,
		Tabs = 1
	}

	public enum BusinessObjectFieldState
	{
		Unchanged = 0,
		Modified = 1,
		Empty = 2,

		Unmodified = Unchanged,
		Changed = Modified
	}

	/// <summary>
	/// Stored as the index of the data source's authorization type.
	/// </summary>
	public enum AuthorizationType
	{
		/// <summary>
		/// The connection keeps the configured credentials; the user is checked against the
		/// password stored in BOF__SYSTEM_USERS.
		/// </summary>
		ApplicationServer = 0,
		/// <summary>
		/// The user name and password log on to the database.
		/// </summary>
		DatabaseServer = 1,
		/// <summary>
		/// The operating system account is used.
		/// </summary>
		Trusted = 2,

		None = ApplicationServer,
		User = ApplicationServer,
		Windows = Trusted
	}

	/// <summary>
	/// Stored in BOF__SYSTEM_USERS.IS_ROLE.
	/// </summary>
	public enum BOFUserType
	{
		ApplicationServerUser = 0,
		Role = 1,
		System = 2,
		/// <summary>
		/// A Windows group.
		/// </summary>
		AuthenticatedUser = 3,
		BusinessLogicOnly = 4
	}

	public enum FormatStyleHAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}

	public enum FormatStyleVAlignment
	{
		Top = 0,
		Middle = 1,
		Bottom = 2
	}

	/// <summary>
	/// OLE DB column types (DBTYPE).
	/// </summary>
	public enum DBTYPEENUM
	{
		DBTYPE_EMPTY = 0,
		DBTYPE_NULL = 1,
		DBTYPE_I2 = 2,
		DBTYPE_I4 = 3,
		DBTYPE_R4 = 4,
		DBTYPE_R8 = 5,
		DBTYPE_CY = 6,
		DBTYPE_DATE = 7,
		DBTYPE_BSTR = 8,
		DBTYPE_IDISPATCH = 9,
		DBTYPE_ERROR = 10,
		DBTYPE_BOOL = 11,
		DBTYPE_VARIANT = 12,
		DBTYPE_IUNKNOWN = 13,
		DBTYPE_DECIMAL = 14,
		DBTYPE_I1 = 16,
		DBTYPE_UI1 = 17,
		DBTYPE_UI2 = 18,
		DBTYPE_UI4 = 19,
		DBTYPE_I8 = 20,
		DBTYPE_UI8 = 21,
		DBTYPE_GUID = 72,
		DBTYPE_VECTOR = 0x1000,
		DBTYPE_RESERVED = 0x8000,
		DBTYPE_BYTES = 128,
		DBTYPE_STR = 129,
		DBTYPE_WSTR = 130,
		DBTYPE_NUMERIC = 131,
		DBTYPE_UDT = 132,
		DBTYPE_DBDATE = 133,
		DBTYPE_DBTIME = 134,
		DBTYPE_DBTIMESTAMP = 135,
		DBTYPE_HCHAPTER = 136,
		DBTYPE_PROPVARIANT = 138,
		DBTYPE_VARNUMERIC = 139,
		DBTYPE_ARRAY = 0x2000,
		DBTYPE_BYREF = 0x4000,
		/// <summary>
		/// Provider types of variable length and long binary columns.
		/// </summary>
		DBTYPE_VARCHAR = 200,
		DBTYPE_NVARCHAR = 202,
		DBTYPE_BLOB = 205
	}

	[Flags]
	public enum DBCOLUMNFLAGSENUM
	{
		DBCOLUMNFLAGS_ISFIXEDLENGTH = 0x10,
		DBCOLUMNFLAGS_ISNULLABLE = 0x20,
		DBCOLUMNFLAGS_ISLONG = 0x80,
		DBCOLUMNFLAGS_ISROWVER = 0x200,
		DBCOLUMNFLAGS_IDENTITY = 0x4000
	}

	/// <summary>
	/// ADO data types compared with a reader's provider type.
	/// </summary>
	public enum DBTypes
	{
		adDecimal = 14,
		adNumeric = 131
	}

	/// <summary>
	/// Stored in BOF__SUBROUTINE.ITEM_TYPE.
	/// </summary>
	public enum ESubroutineItemType
	{
		TABLE_ITEM = 0,
		PRINT_ITEM = 2,
		GRID_ITEM = 6
	}

	/// <summary>
	/// Names of the methods a subroutine offers.
	/// </summary>
	public enum ESubroutineCallMethod
	{
		Run
	}

	/// <summary>
	/// Stored in BOF__OBJECT_EXPLORER.OBJECT_TYPE.
	/// </summary>
	public enum OBJECT_TYPE
	{
		DBObject = 0
	}
}
