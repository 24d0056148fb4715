/*
 * Builds and runs an edit form for one BusinessObject by creating a label and an editor control
 * for each visible field of its table, and keeps both sides in step. Assigning the BusinessObject
 * property drives the sequence: build or reuse the controls, place them, load values and handlers,
 * then subscribe to field ValueChanged events. Each editor's Tag holds its BusinessObjectField and
 * each label's Tag holds its editor, and every handler relies on these links. Control events parse
 * input and write it back through SetFieldValue, which validates and records errors in a table
 * keyed by control handle. PostChanges and EndEdit flush pending input, validate every field and
 * then commit the object.
 */
#region References

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using CalnoDor.BOF;
using CalnoDor.BOF.GUI;

#endregion

namespace CalnoDor.BOF.GUI
{

	public class BusinessObjectInspector : UserControl
	{
		#region Private fields and controls
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The object being edited. The setter keeps it in step with the controls, so assign the
		/// property rather than this field.
		/// </summary>
		private BusinessObject _BusinessObject = null;
		private IBOFService _Service=null;
		/// <summary>
		/// Maps field name to the editor control built for it. Hidden fields never get an entry, so
		/// lookups by field name may find nothing.
		/// </summary>
		private Hashtable _FieldControls;
		/// <summary>
		/// Maps field name to its caption Label, with the same keys as _FieldControls.
		/// LayoutControls reads both tables with one key.
		/// </summary>
		private Hashtable _FieldLabels;
		private ErrorProvider errorProvider;
		/// <summary>
		/// Maps a control's window handle to a ControlErrorContainer. Its Count is the ErrorCount
		/// that decides whether EndEdit commits.
		/// </summary>
		private Hashtable _Errors;

		/// <summary>
		/// Default editor height. Like the other layout and colour settings, it is read only when
		/// controls are built, so changing it later affects only the next CreateControls.
		/// </summary>
		private int _ControlHeight = 20;
		private int _LargeTextControlHeight = 80;
		private int _TopMargin = 30;
		private int _ControlInterval = 5;
		private bool _ControlAutoSize = true;
		private Color _LabelColor = Color.Black;
		private Color _PKLabelColor = Color.Blue;
		private Color _ControlForeColor = SystemColors.WindowText;
		private Color _ControlBackColor = SystemColors.Window;
		private string _DateTimeFormat = "yyyy/MM/dd HH:mm";
		private	bool _WantsEnter=false;

		private ToolTip toolTip;
		/// <summary>
		/// Name of the field SetFieldValue is writing at the moment, or empty.
		/// BusinessObjectField_ValueChanged reads it.
		/// </summary>
		private string _FieldBeingSet = "";
		#endregion

		public BusinessObjectInspector()
		{
			InitializeComponent();

			_FieldControls = new Hashtable();
			_FieldLabels = new Hashtable();
			_Errors = new Hashtable();
		}

		/// <summary>
		/// Unsubscribes from the current object's fields and discards any pending edit before
		/// disposing components. Errors from CancelEdit are swallowed so disposal always goes on.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				ClearOnChangeEvents();
				try{ CancelEdit(); }catch{}
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.errorProvider = new ErrorProvider();
			this.toolTip = new ToolTip(components);
			this.errorProvider.ContainerControl = this;
			this.AutoScroll = true;
			this.Font=new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "BusinessObjectInspector";
			this.Size = new System.Drawing.Size(304, 248);
			this.SizeChanged += new EventHandler(BusinessObjectInspector_SizeChanged);
		}
		#endregion

		#region General properties

		[Browsable(true)]
		[Category("Appearance")]
		[Description("Date time format for the DateTimePicker")]
		public string DateTimeFormat{
			get{return _DateTimeFormat;}
			set{_DateTimeFormat=value;}
		}
		#endregion
		#region Layout properties

		[Browsable(true),Category("Layout")]
		[Description("Top margin")]
		public int TopMargin{
			get {return _TopMargin;}
			set{_TopMargin=value;}
		}

		[Browsable(true),Category("Layout")]
		[Description("Interval between controls")]
		public int ControlInterval{
			get {return _ControlInterval;}
			set{_ControlInterval=value;}
		}

		[Browsable(true),Category("Layout")]
		[Description("Default height of the field controls")]
		public int ControlHeight{
			get {return _ControlHeight;}
			set{_ControlHeight=value;}
		}

		[Browsable(true),Category("Layout")]
		[Description("Default height of the large text field controls")]
		public int LargeTextControlHeight{
			get {return _LargeTextControlHeight;}
			set{_LargeTextControlHeight=value;}
		}

		[Browsable(true),Category("Layout")]
		[Description("Specifies whether to set AutoSize of the field controls")]
		public bool ControlAutoSize{
			get {return _ControlAutoSize;}
			set{_ControlAutoSize=value;}
		}

		#endregion
		#region Appearance properties
		[Browsable(true),Category("Appearance")]
		[Description("Field label fore color")]
		public Color LabelForeColor{
			get {return _LabelColor;}
			set{_LabelColor=value;}
		}

		[Browsable(true),Category("Appearance")]
		[Description("Primary Keys label fore color")]
		public Color PKLabelForeColor{
			get {return _PKLabelColor;}
			set{_PKLabelColor=value;}
		}

		

		[Browsable(true),Category("Appearance")]
		[Description("Field controls fore color")]
		public Color ControlForeColor{
			get{return _ControlForeColor;}
			set{_ControlForeColor=value;}
		}

		[Browsable(true),Category("Appearance")]
		[Description("Field controls back color")]
		public Color ControlBackColor{
			get{return _ControlBackColor;}
			set{_ControlBackColor=value;}
		}
		[Browsable(false)]
		public bool WantsEnter{
			get{return _WantsEnter;}
			set{_WantsEnter=value;}
		}
		#endregion
		#region Inspector Display properties
		[Browsable(false)]
		public BusinessObject BusinessObject{
			get{return _BusinessObject;}
			// A non-null object from the same table reuses the existing controls and only repoints
			// their Tags at the new fields. A different table, or no previous object, rebuilds
			// everything. Handlers are detached from the old object before the field is replaced,
			// because ClearOnChangeEvents reads the current BusinessObject.
			set{
				if(value!=null){
					_Service=value.TableMaster.Service;
					ClearOnChangeEvents();
					BusinessObject oldObj = _BusinessObject;
					_BusinessObject=value;
					// With no service, no controls are built or filled, and only the error table
					// is reset.
					if(_Service!=null){
						if(oldObj==null || oldObj.TableMaster.TableName!=_BusinessObject.TableMaster.TableName){
							CreateControls();
						}
						else{
							// Hidden fields have no control, so they are skipped. Otherwise the
							// name lookup would return null.
							foreach(DictionaryEntry de in _BusinessObject.Fields){
								BusinessObjectField bf = (BusinessObjectField)de.Value;
								if(bf.FieldMaster.EditStyle!=FieldEditStyle.Hidden)
									(_FieldControls[bf.FieldName] as Control).Tag=bf;
							}
						}
						// The order matters: errors are cleared first, then LayoutControls makes
						// controls visible, InitControls loads values while handlers are detached,
						// and only then are field events hooked up, so the initial load does not
						// echo back into the object.
						ClearErrors();
						LayoutControls();
						InitControls();
						SetOnChangeEvents();
					}
					_Errors.Clear();
				}
				else{
					// Assigning null tears down every field control, label and category container,
					// leaving an empty inspector.
					foreach(DictionaryEntry de in _FieldControls){
						Control ctr = (Control)de.Value;
						ctr.Parent=null;
						ctr.Dispose();
					}
					foreach(DictionaryEntry de in _FieldLabels){
						Control ctr = (Control)de.Value;
						ctr.Parent=null;
						ctr.Dispose();
					}
					_FieldControls.Clear();
					_FieldLabels.Clear();
					_Errors.Clear();
					ClearCategoryContainers();
					_BusinessObject=null;
				}
				UpdateEnabledState();
			}
		}

		[Browsable(false)]
		public IBOFService Service{
			get{return _Service;}
		}


		/// <summary>
		/// Passed on to SelectListItemControl editors. Only handlers subscribed before the controls
		/// are built are copied onto them.
		/// </summary>
		public event SelectListItemEventHandler SelectListItem;
		/// <summary>
		/// Raised by SetFieldValue after a field value is assigned and before that field is
		/// validated.
		/// </summary>
		public event FieldValueChangeEventHandler AfterFieldValueChange;
		public event EventHandler FieldControlEnter;
		public event EventHandler FieldControlLeave;

		#endregion
		#region Control and Layout methods

		/// <summary>
		/// Picks an editor for a field in priority order. A link table comes first, then a list
		/// source, then file, folder or RTF editing, and finally a plain TextBox. &amp;&amp; binds
		/// tighter than ||, so a field qualifies as a list when its script contains "
		/// GETSTANDARDVALUES" (case-insensitive, with the leading space) or when it has a non-empty
		/// ListName.
		/// </summary>
		private Control CreateTextControl(FieldMaster fm){
			Control ctr;
			if(fm.LinkTable!=null){
				if(fm.UsesListDialog){
					// UsesListDialog replaces the drop-down with a dialog-based selector, which
					// raises SelectListItem to get its items.
					ctr=new SelectListItemControl();
					(ctr as SelectListItemControl).BusinessObjectInspector=this;
					if(SelectListItem!=null){
						(ctr as SelectListItemControl).SelectListItem+=SelectListItem;
					}
					(ctr as SelectListItemControl).ReadOnly=fm.ReadOnly;
				}
				else{
					// Linked fields always get a non-editable drop-down, because the value must be
					// a key from the link table.
					ctr=new ComboBox();
					(ctr as ComboBox).DropDownStyle=ComboBoxStyle.DropDownList;
					(ctr as ComboBox).Enabled=!fm.ReadOnly;
				}
			}
			else if(
				fm.Script!=null && fm.Script.Trim()!="" &&
				fm.Script.Trim().ToUpper().IndexOf(" GETSTANDARDVALUES")>=0 ||
				fm.ListName!=null && fm.ListName!=string.Empty
			){
				if(fm.UsesListDialog){
					ctr=new SelectListItemControl();
					(ctr as SelectListItemControl).BusinessObjectInspector=this;
					if(SelectListItem!=null){
						(ctr as SelectListItemControl).SelectListItem+=SelectListItem;
					}
					(ctr as SelectListItemControl).ReadOnly=fm.ReadOnly;
				}
				else{
					ctr=new ComboBox();
					// Free typing is allowed only for string fields that are marked editable and
					// have no link table. The same condition is computed again wherever "editableList"
					// appears.
					bool editableList = fm.EditableListValue && fm.GetValueType()==typeof(string) && fm.LinkTable==null;
					(ctr as ComboBox).DropDownStyle=editableList?ComboBoxStyle.DropDown:ComboBoxStyle.DropDownList;
					(ctr as ComboBox).Enabled=!fm.ReadOnly;
				}
			}
			else{
				if(fm.FieldEditControlType==FieldEditControlType.File || fm.FieldEditControlType==FieldEditControlType.Folder){
					if(fm.GetValueType()==typeof(string)){
						// The file/folder browser is used only for string fields. Other value
						// types fall through to a TextBox. These early returns skip the height
						// assignment at the end.
						ctr = new FileBrowseControl();
						return ctr;
					}
				}
				if(fm.FieldEditControlType==FieldEditControlType.RTF){
					ctr = new RTFEditControl();
					return ctr;
				}
				ctr=new TextBox();
				(ctr as TextBox).ReadOnly=fm.ReadOnly;
				// Password fields are shown masked with '*' and are otherwise ordinary TextBoxes.
				if(fm.FieldEditControlType==FieldEditControlType.Password){
					(ctr as TextBox).PasswordChar='*';
				}
			}
			ctr.Height=_ControlHeight;
			return ctr;
		}

		/// <summary>
		/// Rebuilds all editors and labels for the current object's table. Previous controls and
		/// category containers are disposed first. Fields are placed top to bottom in GetFieldList
		/// order, each one ControlHeight + ControlInterval below the last: with the defaults the
		/// rows sit at 30, 55, 80 and so on. Everything is created hidden; LayoutControls sets the
		/// horizontal position and shows it.
		/// </summary>
		public void CreateControls(){
			int top = _TopMargin;
			int TabIndex=0;
			Control ctr=null;
			foreach(DictionaryEntry de in _FieldControls){
				Control o = (Control)de.Value;
				o.Parent=null;
				o.Dispose();
			}
			foreach(DictionaryEntry de in _FieldLabels){
				Control o = (Control)de.Value;
				o.Parent=null;
				o.Dispose();
			}
			_FieldControls.Clear();
			_FieldLabels.Clear();
			_Errors.Clear();
			ClearCategoryContainers();
			ArrayList ctrs = new ArrayList();
			bool hasCategories = _BusinessObject.TableMaster.HasCategories();
			GroupBox gb=null;
			TabPage tp=null;
			// A new GroupBox or TabPage starts only when a field's category differs from the
			// previous field's. If fields of one category are not next to each other in the list,
			// that category appears in a second container.
			string currentCategory=string.Empty;
			foreach(FieldMaster fm in _BusinessObject.TableMaster.GetFieldList()){
				BusinessObjectField o = _BusinessObject[fm.FieldName];
				if(fm.EditStyle==FieldEditStyle.Hidden)
					continue;
				switch(fm.DataType){
					case FieldDataType.Char:
					case FieldDataType.WChar:
					case FieldDataType.VarChar:
					case FieldDataType.VarWChar:
					case FieldDataType.LinkedField:
						ctr=CreateTextControl(fm);
						break;
					case FieldDataType.Text:
					case FieldDataType.WText:
						ctr=CreateTextControl(fm);
						// Multi-line text is sized from the base height. It fills its container
						// when it is the only field of its category, otherwise it is three times
						// ControlHeight (60 with the default 20).
						if(ctr is TextBox){
							(ctr as TextBox).Multiline=true;
							if(fm.IsCategoryUnique()){
								ctr.Dock=DockStyle.Fill;
							}
							else{
								ctr.Height*=3;
							}
						}
						break;
					case FieldDataType.Date:
						// ShowCheckBox lets the user clear the date. DateTimePicker_Validating
						// turns an unchecked box into a null value.
						ctr=new DateTimePicker();
						(ctr as DateTimePicker).Format=DateTimePickerFormat.Custom;
						(ctr as DateTimePicker).CustomFormat=_DateTimeFormat;
						(ctr as DateTimePicker).ShowCheckBox=true;
						ctr.Enabled=!fm.ReadOnly;
						break;
					case FieldDataType.Float:
					case FieldDataType.Double:
						// Float and Double fields always get a plain TextBox, even when a list or
						// link table is defined, and never go through CreateTextControl.
						ctr=new TextBox();
						ctr.Height=_ControlHeight;
						(ctr as TextBox).ReadOnly=fm.ReadOnly;
						break;
					case FieldDataType.Decimal:
						ctr=CreateTextControl(fm);
						ctr.Height=_ControlHeight;
						break;
					case FieldDataType.Int:
						ctr=CreateTextControl(fm);
						ctr.Height=_ControlHeight;
						break;
					case FieldDataType.Bool:
						ctr=new CheckBox();
						ctr.Height=_ControlHeight;
						(ctr as CheckBox).Enabled=!fm.ReadOnly;
						break;
					case FieldDataType.Select:
					case FieldDataType.Processor:
						ctr=CreateTextControl(fm);
						// Select and Processor fields are shown but never typed into when they
						// fall back to a TextBox.
						if(ctr is TextBox)
							(ctr as TextBox).ReadOnly=true;
						break;
					case FieldDataType.Image:
						switch(fm.FieldEditControlType){
							case FieldEditControlType.File:
							case FieldEditControlType.Folder:
								ctr = new FileBrowseControl();
								break;
							case FieldEditControlType.RTF:
								ctr = new RTFEditControl();
								break;
							default:
								// An empty UserControl takes the slot when no editor fits, so
								// every visible field still has a control and a label.
								ctr=new UserControl();
								break;
						}
						break;
					default:
						ctr=new UserControl();
						break;
				}
				// Custom editors receive the inspector, read-only state and field definition
				// before use. InitControls later hands over the field itself.
				if(ctr is IBOInspectorControl){
					(ctr as IBOInspectorControl).BusinessObjectInspector=this;
					(ctr as IBOInspectorControl).ReadOnly=fm.ReadOnly;
					(ctr as IBOInspectorControl).FieldMaster=fm;
				}
				ctr.ForeColor=_ControlForeColor;
				if(ctr is IBOInspectorControl){
					(ctr as IBOInspectorControl).ControlBackColor=_ControlBackColor;
				}
				else if(!(ctr is CheckBox)){
					ctr.BackColor=_ControlBackColor;
				}
				ctr.Font=this.Font;
				ctr.Visible=false;
				// The Tag link from control to field is what every handler uses to find the field
				// to update.
				ctr.Tag=o;
				_FieldControls.Add(fm.FieldName,ctr);
				ctr.Leave+=new EventHandler(FieldControl_Leave);
				ctr.Enter+=new EventHandler(FieldControl_Enter);
				if(fm.Description!=null && fm.Description.Length>0){
					toolTip.SetToolTip(ctr,fm.Description);
				}
				Label l = new Label();
				l.Text=fm.DisplayName;
				// Mandatory fields are captioned in PKLabelForeColor, all others in
				// LabelForeColor.
				l.ForeColor=(fm.Mandatory?_PKLabelColor:_LabelColor);
				l.TextAlign=ContentAlignment.MiddleRight;
				l.Font=this.Font;
				// The label keeps its editor in Tag so FieldLabel_Click can focus it.
				l.Tag=ctr;
				l.Visible=false;
				l.Height=ctr.Height;
				l.Click+=new EventHandler(FieldLabel_Click);
				_FieldLabels.Add(fm.FieldName,l);

				if(hasCategories){
					if(_BusinessObject.TableMaster.CategoryDisplayStyle==CategoryDisplayStyle.GroupBox){
						// GroupBox height grows with each field. The first field makes it
						// TopMargin + height + interval (30+20+5=55), each further field adds 25,
						// and closing the box adds 5 more, so two default fields give 85.
						if(gb==null || currentCategory!=fm.Category){
							if(gb!=null){
								gb.Height+=_ControlInterval;
							}
							top=_TopMargin;
							gb=new GroupBox();
							gb.Left=0;
							gb.Width=this.Width;
							gb.Height=_TopMargin+ctr.Height+_ControlInterval;
							gb.Text=fm.Category;
							// GroupBoxes are docked to the top and stack down the inspector.
							gb.Dock=DockStyle.Top;
							gb.TabIndex=TabIndex;
							ctrs.Add(gb);
							TabIndex++;
							currentCategory=fm.Category;
						}
						else{
							gb.Height+=ctr.Height+_ControlInterval;
						}
						ctr.Parent=gb;
						l.Parent=gb;
						ctr.Top=top;
						l.Top=top;
						top+=ctr.Height+_ControlInterval;
					}
					else{
						// In tab style each category becomes a scrollable TabPage. Rows restart at
						// TopMargin on every page.
						if(tp==null || currentCategory!=fm.Category){
							top=_TopMargin;
							tp=new TabPage(fm.Category);
							tp.Dock=DockStyle.Fill;
							tp.AutoScroll=true;
							ctrs.Add(tp);
							TabIndex++;
							currentCategory=fm.Category;
						}
						ctr.Parent=tp;
						l.Parent=tp;
						ctr.Top=top;
						l.Top=top;
						top+=ctr.Height+_ControlInterval;
					}					
				}
				else{
					ctr.Top=top;
					l.Top=top;
					ctr.Parent=this;
					l.Parent=this;
					top+=ctr.Height+_ControlInterval;
				}	
			}
			if(hasCategories){
				if(_BusinessObject.TableMaster.CategoryDisplayStyle==CategoryDisplayStyle.GroupBox){
					if(gb!=null){
						gb.Height+=_ControlInterval;
					}
					// The boxes are parented in reverse order because Dock=Top places later-added
					// controls above earlier ones. This way the first category ends up at the top.
					for(int i=ctrs.Count-1;i>=0;i--){
						((Control)(ctrs[i] as GroupBox)).Parent=this;
					}
				}
				else{
					TabControl tc = new TabControl();
					for(int i=0;i<ctrs.Count;i++){
						tc.TabPages.Add(ctrs[i] as TabPage);
					}
					tc.Dock=DockStyle.Fill;
					tc.Parent=this;
				}
			}
		}

		/// <summary>
		/// Walks backwards because detaching a control removes it from Controls, which would shift
		/// later indexes during a forward loop.
		/// </summary>
		private void ClearCategoryContainers(){
			for(int i=this.Controls.Count-1;i>=0;i--){
				Control c=this.Controls[i];
				if(c is GroupBox || c is TabControl){
					c.Parent=null;
					c.Dispose();
				}
			}
		}

		/// <summary>
		/// Places columns from the current width. With the default width of 304, editors start at
		/// 101 and are 304-101-40=163 wide, while labels start at 10 and are 76 wide. SizeChanged
		/// calls this again so the columns follow resizes.
		/// </summary>
		public void LayoutControls(){
			foreach(DictionaryEntry de in _FieldControls){
				Control c=(Control)de.Value;
				c.Left=GetControlXCoord();
				c.Width=GetControlWidth();
				c.Visible=true;
				Label l = (Label)_FieldLabels[de.Key];
				l.Width=GetControlXCoord()-25;
				l.Left=10;
				l.Visible=true;
			}
		}

		/// <summary>
		/// Loads each editor from its field and reattaches input handlers. Each handler is removed
		/// before the value is set and added again afterwards. Programmatic updates therefore do
		/// not fire writes back into the object, and repeated calls never stack duplicate handlers.
		/// </summary>
		public void InitControls(){
			foreach(DictionaryEntry de in _FieldControls){
				Control c = (Control)de.Value;
				BusinessObjectField o = (BusinessObjectField)c.Tag;
				if(c is ComboBox){
					(c as ComboBox).SelectedValueChanged-=new EventHandler(ComboBox_SelectedValueChanged);
					// Only free-text combos validate on leaving. Fixed-list combos write on
					// selection change instead.
					bool editableList = o.FieldMaster.EditableListValue && o.FieldMaster.GetValueType()==typeof(string) && o.FieldMaster.LinkTable==null;
					if(editableList){
						(c as ComboBox).Validating-=new System.ComponentModel.CancelEventHandler(ComboBox_Validating);
					}
					// Items must be loaded before UpdateFieldControlValue can find the current
					// value's position in them.
					FillComboBox((ComboBox)c);
					UpdateFieldControlValue(c);
					(c as ComboBox).SelectedValueChanged+=new EventHandler(ComboBox_SelectedValueChanged);
					if(editableList){
						(c as ComboBox).Validating+=new System.ComponentModel.CancelEventHandler(ComboBox_Validating);
					}
				}
				else{
					if(c is TextBox){
						((TextBox)(c)).Validating-=new System.ComponentModel.CancelEventHandler(this.FieldControl_Validating);
					}
					else if(c is DateTimePicker){
						(c as DateTimePicker).Validating-=new System.ComponentModel.CancelEventHandler(this.DateTimePicker_Validating);
					}
					UpdateFieldControlValue(c);
					if(c is TextBox){
						((TextBox)(c)).Validating+=new System.ComponentModel.CancelEventHandler(this.FieldControl_Validating);
					}
					else if(c is IBOInspectorControl){
						(c as IBOInspectorControl).Field=o;
					}
					else if(c is DateTimePicker){
						(c as DateTimePicker).Validating+=new System.ComponentModel.CancelEventHandler(this.DateTimePicker_Validating);
					}
				}
			}
		}

		/// <summary>
		/// Combines the definition's ReadOnly with the field's runtime Enabled flag. Text editors
		/// become read-only, while combos, date pickers and check boxes are disabled entirely.
		/// Called after every field change, because any change may alter another field's Enabled
		/// flag.
		/// </summary>
		public void UpdateEnabledState(){
			foreach(DictionaryEntry de in _FieldControls){
				string fieldName = (string)de.Key;
				bool Enabled = this.BusinessObject[fieldName].Enabled;
				if(de.Value is IBOInspectorControl){
					(de.Value as IBOInspectorControl).ReadOnly=this.BusinessObject[fieldName].FieldMaster.ReadOnly || !Enabled;
				}
				if(de.Value is System.Windows.Forms.TextBox){
					(de.Value as System.Windows.Forms.TextBox).ReadOnly=this.BusinessObject[fieldName].FieldMaster.ReadOnly || !Enabled;
				}
				else if(de.Value is System.Windows.Forms.ComboBox){
					((Control)(de.Value as System.Windows.Forms.ComboBox)).Enabled=!this.BusinessObject[fieldName].FieldMaster.ReadOnly && Enabled;
				}
				else if(de.Value is System.Windows.Forms.DateTimePicker){
					((Control)(de.Value as System.Windows.Forms.DateTimePicker)).Enabled=!this.BusinessObject[fieldName].FieldMaster.ReadOnly && Enabled;
				}
				else if(de.Value is System.Windows.Forms.CheckBox){
					((Control)(de.Value as System.Windows.Forms.CheckBox)).Enabled=!this.BusinessObject[fieldName].FieldMaster.ReadOnly && Enabled;
				}
			}

		}

		/// <summary>
		/// Fills a combo from the field's standard values, which may be a DataTable or a
		/// BusinessObjectList. A null or any other result leaves the combo unchanged. Any exception
		/// is reported in an ExceptionForm and not passed on.
		/// </summary>
		private void FillComboBox(ComboBox cb){
			try{
				BusinessObjectField bf = (BusinessObjectField)cb.Tag;
				object o = bf.GetStandardValues();
				if(o==null)
					return;

				// A free-text combo gets plain strings: the first column of each row, or the first
				// key field of each object. These values must be strings, or the cast throws.
				if(cb.DropDownStyle==ComboBoxStyle.DropDown){
					string[] ss;
					if(o is DataTable){
						DataTable t = (DataTable)o;
						ss = new string[t.Rows.Count];
						for(int i=0; i<t.Rows.Count;i++){
							ss[i]=(string)t.Rows[i][0];
						}
					}
					else if(o is BusinessObjectList){
						BusinessObjectList l = (BusinessObjectList)o;
						ss = new string[l.Count];
						for(int i=0;i<l.Count;i++){
							ss[i]=(string)l[i][l.TableMaster.ParseKeyFields()[0]].Value;
						}
					}
					else{
						return;
					}
					cb.Items.Clear();
					cb.Items.AddRange(ss);
				}
				else{
					if(o is DataTable){
						DataTable dt=(DataTable)o;
						cb.DataSource = dt;
						if(bf.FieldMaster.LinkTable!=null){
							cb.DisplayMember=bf.FieldMaster.LinkTable.DisplayField;
						}
						else{
							// Without a link table, a table with two or more columns shows its
							// second column, so (Code, Name) displays Name. A single-column table
							// shows that column.
							cb.DisplayMember = dt.Columns[dt.Columns.Count>1?1:0].ColumnName;
						}
						if(dt!=null && dt.Rows.Count>0){
							cb.BindingContext[cb.DataSource].Position=0;
							// When the field is still null, the handler is called directly so the
							// field takes the value of the first item, which is the one the combo
							// now shows.
							if(bf.Value==null)
								ComboBox_SelectedValueChanged(cb,EventArgs.Empty);
						}
					}
					else if(o is BusinessObjectList){
						BusinessObjectList l=(BusinessObjectList)o;
						cb.DataSource=l;
						if(bf.FieldMaster.LinkTable!=null){
							cb.DisplayMember=bf.FieldMaster.LinkTable.DisplayField;
						}
						else{
							cb.DisplayMember=l.TableMaster.DisplayField;
						}
						if(l!=null && l.Count>0){
							cb.BindingContext[cb.DataSource].Position=0;
							if(bf.Value==null)
								ComboBox_SelectedValueChanged(cb,EventArgs.Empty);
						}
					}
					else{
						return;
					}
				}
 
			}catch(Exception exc){
				ExceptionForm.ShowException(exc,Service.NLSManager["nls_Error"]);
			}

		}

		/// <summary>
		/// Copies a field's value into its control, choosing the conversion by control type.
		/// Fixed-list combos are positioned by matching the value. When no match is found the combo
		/// keeps its previous selection.
		/// </summary>
		private void UpdateFieldControlValue(Control FieldControl){
			BusinessObjectField o = (BusinessObjectField)FieldControl.Tag;
			if(FieldControl is TextBox){
				FieldControl.Text=o.ToString();
			}
			else if(FieldControl is ComboBox){
				ComboBox cb = (ComboBox)FieldControl;
				bool editableList = o.FieldMaster.EditableListValue && o.FieldMaster.GetValueType()==typeof(string) && o.FieldMaster.LinkTable==null;
				if(editableList){
					try{
						cb.Text=(string)o.Value;
					}catch(Exception exc){
						ExceptionForm.ShowException(exc,Service.NLSManager["nls_Error"]);
					}
				}
				else{
					if(cb.DataSource is DataTable){
						DataTable dt = (DataTable)cb.DataSource;
						int RowCount=dt.DefaultView.Count;
						int ix=-1;
						for(int i=0;i<RowCount;i++){
							// Matching uses the first column of the default view and object
							// Equals. The value must therefore have the same boxed type as that
							// column, or no row matches.
							if(dt.DefaultView[i][0].Equals(o.Value)){
								ix=i;
								break;
							}
						}
						if(ix!=-1){
							cb.BindingContext[dt].Position=ix;
						}
					}
					else if(cb.DataSource is BusinessObjectList){
						BusinessObjectList l = (BusinessObjectList)cb.DataSource;
						int ix=l.Find(l.TableMaster.ParseKeyFields()[0],o.Value);
						if(ix!=-1){
							// The matched object is stored as the field's LinkObject when none is
							// set yet, so its other columns are available without another lookup.
							if(o.LinkObject==null){
								o.LinkObject=l[ix];
							}
							cb.BindingContext[l].Position=ix;
						}
					}
				}
			}
			else if(FieldControl is IBOInspectorControl){
				(FieldControl as IBOInspectorControl).UpdateValue();
			}
			else if(FieldControl is DateTimePicker){
				// A null date is shown by unchecking the picker and leaves the displayed date as
				// it was.
				if(o.Value==null){
					(FieldControl as DateTimePicker).Checked=false;
				}
				else{
					(FieldControl as DateTimePicker).Value=(DateTime)o.Value;
				}
			}
			else if(FieldControl is CheckBox){
				(FieldControl as CheckBox).CheckedChanged-=new EventHandler(this.CheckBox_CheckedChanged);
				// CheckedChanged is detached here so that setting the state does not write back. A
				// null value is shown as Indeterminate.
				if(o.Value==null){
					(FieldControl as CheckBox).CheckState=CheckState.Indeterminate;
				}
				else{
					(FieldControl as CheckBox).CheckState=CheckState.Unchecked;
					(FieldControl as CheckBox).Checked=(bool)o.Value;
				}
				(FieldControl as CheckBox).CheckedChanged+=new EventHandler(this.CheckBox_CheckedChanged);
			}
		}
		#endregion
		
		#region Event Handling
		//Editing events
		private void BusinessObjectField_ValueChanged(object sender, EventArgs e){
			// Refreshes the field's control when the object changes the value itself, such as
			// through scripts or other fields. It skips the field now being written from its own
			// control, so the user's text stays as typed.
			string fn = (sender as BusinessObjectField).FieldMaster.FieldName;
			if(_FieldBeingSet!=fn && (_FieldControls.ContainsKey(fn)&&_FieldControls[fn]!=null)){
				UpdateFieldControlValue((Control)_FieldControls[fn]);
			}
			UpdateEnabledState();
		}
		/// <summary>
		/// Must be balanced by ClearOnChangeEvents on the same object. The setter and Dispose call
		/// it before switching or disposing.
		/// </summary>
		private void SetOnChangeEvents(){
			if(this.BusinessObject!=null){
				foreach(DictionaryEntry de in _BusinessObject.Fields){
					BusinessObjectField bf = (BusinessObjectField)de.Value;
					bf.ValueChanged+=new EventHandler(this.BusinessObjectField_ValueChanged);
				}
			}
		}
		private void ClearOnChangeEvents(){
			if(this.BusinessObject!=null){
				foreach(DictionaryEntry de in _BusinessObject.Fields){
					BusinessObjectField bf = (BusinessObjectField)de.Value;
					bf.ValueChanged-=new EventHandler(this.BusinessObjectField_ValueChanged);
				}
			}
		}
		//End Editing events
		#endregion
		#region Validation
		private void ClearErrors(){
			foreach(Control c in _FieldControls.Values){
				SetError(c,"");
			}
			_Errors.Clear();
		}
		/// <summary>
		/// Flushes pending input and then validates every field. Moving focus away from the focused
		/// editor and back raises its Validating event, which writes its text into the field.
		/// Without that step, the last edit would be left out of validation and commit. Each
		/// control's error is rebuilt from bf.Validate.
		/// </summary>
		public void PostChanges(){
			if(this.BusinessObject==null){
				return;
			}

			// Move focus to a different control and then back to the original
			Control current = null;
			Control other  = null;
			foreach(Control c in _FieldControls.Values){
				if(c is IBOInspectorControl){
					(c as IBOInspectorControl).EndEdit();
				}
				if (!c.Focused) other  = c;
				else current = c;
			}
			// The focus hop happens only when one control is focused and at least one other
			// exists.
			if (current != null && other != null) {
				other.Focus();
				current.Focus();
			}

			foreach(Control c in _FieldControls.Values)
			{
				BusinessObjectField bf = (BusinessObjectField)c.Tag;
				SetError(c,"");
				Exception e = bf.Validate();
				if(e!=null){
					SetError(c,e.Message);
				}
			}
			// In tab style an errored control can be on a page that is not shown, so a message box
			// reports that errors exist.
			if(this.BusinessObject.TableMaster.CategoryDisplayStyle==CategoryDisplayStyle.Tabs &&
				this.ErrorCount>0){
				MessageBox.Show(this,this.Service.NLSManager["err_PageControlValidationErrors"],this.Service.NLSManager["nls_Error"],MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Posts the changes and calls BusinessObject.EndEdit().
		/// </summary>
		/// <returns>True if the edit was successful!</returns>
		public bool EndEdit(){
			return EndEdit(true);
		}

		/// <summary>
		/// Post changes. Can call, or not, the BusinessObject.EndEdit
		/// method afterwards.
		/// </summary>
		/// <param name="callBOEndEdit">Wether to call the business object EndEdit method</param>
		/// <returns>True if successful!</returns>
		public bool EndEdit(bool callBOEndEdit){
			// Calls PostChanges, then commits the object only when no control has an error. A
			// failed commit is shown to the user and returns false; otherwise the result is true
			// exactly when the error table is empty. Errors thrown through reflection are
			// unwrapped so the real cause is displayed.
			try{
				Exception boEndEditException=null;
				PostChanges();
				try{
					if(callBOEndEdit && this.BusinessObject!=null && _Errors.Count==0){
						this.BusinessObject.EndEdit();
					}
				}catch(Exception exc){
					// When the inner exception is a TargetInvocationException, the exception it
					// wraps is the one shown.
					if(exc.InnerException!=null && exc.InnerException is System.Reflection.TargetInvocationException &&
						exc.InnerException.InnerException!=null){
						boEndEditException= exc.InnerException.InnerException;
					}
					else{
						boEndEditException=exc;
					}
				}

				if(boEndEditException!=null){
					ExceptionForm.ShowException(boEndEditException,Service.NLSManager["nls_Error"]);
					return false;
				}

				return _Errors.Count==0;
			}
			catch(Exception exc){
				ExceptionForm.ShowException(exc,Service.NLSManager["nls_Error"]);
				return false;
			}
		}
		/// <summary>
		/// Discards the object's pending edit and forgets recorded errors. Any failure is shown in
		/// an ExceptionForm and not passed on.
		/// </summary>
		public void CancelEdit(){
			try{
				if(this.BusinessObject!=null){
					this.BusinessObject.CancelEdit();
					_Errors.Clear();
				}
			}
			catch(Exception e){
				ExceptionForm.ShowException(e,Service.NLSManager["nls_Error"]);
			}
		}
		/// <summary>
		/// An empty or null message removes the control's entry. A non-empty one adds an entry only
		/// if none exists, so the table keeps the first message while the ErrorProvider always
		/// shows the latest. Keying by Handle counts each control at most once.
		/// </summary>
		internal void SetError(Control ErrorControl, string Message){
			if(Message==null || Message.Length==0){
				_Errors.Remove(ErrorControl.Handle);
			}
			else{
				if(!_Errors.ContainsKey(ErrorControl.Handle)){
					_Errors.Add(ErrorControl.Handle,new ControlErrorContainer(ErrorControl,Message));
				}
			}
			errorProvider.SetError(ErrorControl,Message);
		}
		/// <summary>
		/// Shows every recorded error again with its stored message. Clearing first makes the
		/// provider refresh an icon whose message text is unchanged.
		/// </summary>
		public void ShowErrors(){
			foreach(DictionaryEntry de in _Errors){
				ControlErrorContainer cec = (ControlErrorContainer)de.Value;
				errorProvider.SetError(cec.ErrorControl,"");
				errorProvider.SetError(cec.ErrorControl,cec.ErrorDescription);
			}
		}
		[Browsable(false)]
		public int ErrorCount{
			get{
				return _Errors.Count;
			}
		}
		/// <summary>
		/// The single path by which controls write into the object. It begins an edit, assigns the
		/// value, raises AfterFieldValueChange and validates. A validation failure, or an exception
		/// thrown while setting, becomes an error on the field's control instead of propagating. It
		/// never clears an existing error, which is why the callers clear first.
		/// </summary>
		public void SetFieldValue(BusinessObjectField bf, object Value){
			try{
				this.BusinessObject.BeginEdit();
				// _FieldBeingSet names the field being written from its own control.
				// BusinessObjectField_ValueChanged skips that control, so the text the user is
				// typing is not overwritten by a refresh from the value just set.
				this._FieldBeingSet = bf.FieldName;
				bf.Value=Value;
				this._FieldBeingSet = "";
				if(AfterFieldValueChange!=null){
					AfterFieldValueChange(this,bf);
				}
				Exception e=bf.Validate();
				if(e!=null){
					SetError((Control)this._FieldControls[bf.FieldName],e.Message);
				}
			}
			catch(Exception exc){
				SetError((Control)this._FieldControls[bf.FieldName],exc.Message);
			}
		}

		#endregion
		#region Event Handling
		/// <summary>
		/// Editor width is what remains right of the label column, minus a 40-pixel right margin.
		/// </summary>
		private int GetControlWidth(){
		    return(this.Size.Width - this.GetControlXCoord() - 40);
		}

		/// <summary>
		/// The label column takes the left third of the inspector's width.
		/// </summary>
		private int GetControlXCoord(){
			return this.Size.Width / 3;
		}
		#region Control Events
		/// <summary>
		/// Parses a TextBox's text by the field's data type and writes it only when it differs from
		/// the current value. Empty text in a numeric field sets null. Parsing uses the current
		/// culture, and a failure such as "abc" in an Int field leaves the field unchanged. The
		/// exception message is shown on the control, and focus is still allowed to leave.
		/// </summary>
		private void FieldControl_Validating(object sender, System.ComponentModel.CancelEventArgs e){
			SetError((Control)sender,"");
			BusinessObjectField bf = (BusinessObjectField)(sender as TextBox).Tag;
			FieldMaster fm = bf.FieldMaster;
			string s = (sender as TextBox).Text;
			try{
				switch(fm.DataType){
					case FieldDataType.Char:
					case FieldDataType.WChar:
					case FieldDataType.VarChar:
					case FieldDataType.VarWChar:
					case FieldDataType.Text:
					case FieldDataType.WText:
						// Text fields write the raw string, so clearing the box stores an empty
						// string, not null.
						if(bf.Value==null || s!=(string)bf.Value){
							SetFieldValue(bf,s);
						}
						break;
					case FieldDataType.Float:
						if(s.Length==0){
							SetFieldValue(bf,null);
						}
						else{
							float f = float.Parse((sender as TextBox).Text);
							if(bf.Value==null || f!=Convert.ToSingle(bf.Value)){
								SetFieldValue(bf,f);
							}
						}
						break;
					case FieldDataType.Double:
						if(s.Length==0){
							SetFieldValue(bf,null);
						}
						else{
							double d = double.Parse((sender as TextBox).Text);
							if(bf.Value==null || d!=Convert.ToDouble(bf.Value)){
								SetFieldValue(bf,d);
							}
						}
						break;
					case FieldDataType.Decimal:
						if(s.Length==0){
							SetFieldValue(bf,null);
						}
						else{
							decimal m = decimal.Parse((sender as TextBox).Text);
							if(bf.Value==null || m!=Convert.ToDecimal(bf.Value)){
								SetFieldValue(bf,m);
							}
						}
						break;
					case FieldDataType.Int:
						if(s.Length==0){
							SetFieldValue(bf,null);
						}
						else{
							int n = int.Parse((sender as TextBox).Text);
							if(bf.Value==null || n!=Convert.ToInt32(bf.Value)){
								SetFieldValue(bf,n);
							}
						}
						break;
					default:
						break;
				}
			}
			catch(Exception exc){
				SetError((Control)sender,exc.Message);
			}
		}

		private void BusinessObjectInspector_SizeChanged(object sender, System.EventArgs e){
			LayoutControls();
		}

		/// <summary>
		/// Clicking a caption focuses its editor. For a CheckBox the click also toggles it, which
		/// fires CheckedChanged and writes the new value.
		/// </summary>
		private void FieldLabel_Click(object sender, System.EventArgs e){
			if(sender is Label){
				if((sender as Label).Tag!=null){
					((sender as Label).Tag as Control).Focus();
				}
			}
			if((sender as Label).Tag is CheckBox){
				((sender as Label).Tag as CheckBox).Checked=!((sender as Label).Tag as CheckBox).Checked;
			}
		}

		/// <summary>
		/// Writes on every toggle and does not wait for validation.
		/// </summary>
		private void CheckBox_CheckedChanged(object sender, System.EventArgs e){
			SetError((Control)sender,"");
			BusinessObjectField bf = (BusinessObjectField)(sender as CheckBox).Tag;
			SetFieldValue(bf,(sender as CheckBox).Checked);
		}

		private void DateTimePicker_Validating(object sender, System.ComponentModel.CancelEventArgs e){
			SetError((Control)sender,"");
			DateTimePicker dtp = (DateTimePicker)sender;
			BusinessObjectField bf = (BusinessObjectField)dtp.Tag;
			// A checked picker writes its date when it differs. Unchecking writes null only if a
			// value was set.
			if(dtp.Checked){
				if(bf.Value==null || ((DateTime)bf.Value)!=dtp.Value){
					SetFieldValue(bf,dtp.Value);
				}
			}
			else{
				if(bf.Value!=null){
					SetFieldValue(bf,null);
				}
			}
		}

		/// <summary>
		/// Fixed-list combos write the selected row's key as soon as the selection changes, then
		/// run the field's "OnSetStandardValue" script with the selected row or object. Free-text
		/// combos are ignored here and handled in ComboBox_Validating. When nothing is selected,
		/// SelectedIndex is -1, the lookup throws, and the error is shown on the combo.
		/// </summary>
		private void ComboBox_SelectedValueChanged(object sender, System.EventArgs e){
			try{
				ComboBox cb = (ComboBox)sender;
				BusinessObjectField bf = (BusinessObjectField)cb.Tag;
				bool editableList = bf.FieldMaster.EditableListValue && bf.FieldMaster.GetValueType()==typeof(string) && bf.FieldMaster.LinkTable==null;
				if(!editableList){
					this._BusinessObject.BeginEdit();
					if(cb.DataSource is DataTable){
						DataRow dr = (cb.DataSource as DataTable).DefaultView[cb.SelectedIndex].Row;
						if(bf.FieldMaster.LinkTable!=null){
							// A linked field stores the column named by the link table's first key
							// field. Otherwise column 0 is stored.
							SetFieldValue(bf,dr[bf.FieldMaster.LinkTable.ParseKeyFields()[0]]);
						}
						else{
							SetFieldValue(bf,dr[0]);
						}
						bf.RunEventScript("OnSetStandardValue",false,dr);
					}
					else if(cb.DataSource is BusinessObjectList){
						BusinessObjectDisplayList l=(BusinessObjectDisplayList)(cb.DataSource as BusinessObjectList).GetList();
						BusinessObject bo = l[cb.SelectedIndex];
						SetFieldValue(bf,bo[bo.TableMaster.ParseKeyFields()[0]].Value);
						bf.LinkObject=bo;
						bf.RunEventScript("OnSetStandardValue",false,bo);
					}
				}
			}
			catch(Exception exc){

				SetError((Control)sender,exc.Message);
			}
		}

		private void FieldControl_Leave(object sender, System.EventArgs e){
			if(FieldControlLeave!=null){
				FieldControlLeave(sender,e);
			}
		}
		private void FieldControl_Enter(object sender, System.EventArgs e){
			// Entering any editor resets WantsEnter before outer listeners are notified.
			this.WantsEnter=false;
			if(FieldControlEnter!=null){
				FieldControlEnter(sender,e);
			}
		}
		/// <summary>
		/// For free-text combos, commits the typed text on leaving. Then, for any combo, flags a
		/// mandatory field that is still null, using the localized message with the field's display
		/// name.
		/// </summary>
		private void ComboBox_Validating(object sender, System.ComponentModel.CancelEventArgs e){
			BusinessObjectField bf = (BusinessObjectField)(sender as ComboBox).Tag;
			if(bf!=null){
				bool editableList = bf.FieldMaster.EditableListValue && bf.FieldMaster.GetValueType()==typeof(string) && bf.FieldMaster.LinkTable==null;
				if(editableList){
					SetFieldValue(bf,(sender as ComboBox).Text);
				}
				if(bf.FieldMaster.Mandatory && bf.Value==null){
					SetError(
						(Control)sender,
						string.Format(Service.NLSManager["err_MandatoryField"],bf.FieldMaster.DisplayName)
					);
				}
				else{
					SetError((Control)sender,"");
				}
			}
			else{
				SetError((Control)sender,"");
			}
		}
		#endregion

		private void cb_TextChanged(object sender, System.EventArgs e)
		{
			MessageBox.Show("Ok");
		}
		#endregion
	}
}
