using System;
using System.Windows.Forms;
using Shell32;
namespace Grouper.CustomControls
{

	///<summary>
	/// Externds tree nodes with extra information
	///</summary>
	public class NodeExtra
	{

		protected string text;
		///<summary>
		/// return check state of node , 
		/// setting Check state is a selecting method
		///</summary>
		public bool Selected {
			// Setting this changes the node colours only when the value actually changes.
			get {return selected;}
			set {Select(value);}
		}

		protected bool selected = false;
		protected bool selectable = true;

		///<summary>
		/// Set or returns if node is selectable, if false the node is rendered in italics
		///</summary>
		public bool Selectable {
			get {
				return selectable;
			}
			set {
				selectable = value;
				if (node != null && Node != null && Node.TreeView != null) {
					if (selectable) Node.NodeFont = Node.TreeView.Font;
					else {
						try {
							// The TreeView font size is passed with GraphicsUnit.Pixel, so the
							// italic font can come out at a different size when the view font is
							// measured in points.
							Node.NodeFont = new System.Drawing.Font(node.TreeView.Font.FontFamily , node.TreeView.Font.Size , System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, 0);
                        } catch (Exception) {
							Node.NodeFont = Node.TreeView.Font;
						} 
					}
				}
			}
		}

		protected TreeNode node = null;

		///<summary>
		/// Returns the TreeNode containing this NodeExtra instance
		///</summary>
		public TreeNode Node {
			get {
				return node;
			}
			set {
				node = value;
				if (node != null && node.TreeView != null) {
					if (selectable) 
						node.NodeFont = node.TreeView.Font;
					else {
						try {
							node.NodeFont = new System.Drawing.Font(node.TreeView.Font.FontFamily , node.TreeView.Font.Size , System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel, 0);
						} catch {
							node.NodeFont = node.TreeView.Font;
						}
					}
				}
			}
		}

		///<summary> used our own TEXT in here,
		/// if we have multiple children pointing to the same NODE we had some interesting side effects
		/// and the tooltips where stolen
		///</summary>
		public string Text {
			get {
				return text;
			}
			set {
				text = value;
				if (node != null)
					node.Text = text;
			}
		}

		private NodeExtra(){}

		///<summary>
		///Creates a new instance of NodeExtra
		///</summary>
		public NodeExtra(TreeNode n) {
			// Going through the Node setter applies the font for the current selectable state.
			Node = n;
			n.Tag = this;
			SetNodeColors();
		}

		protected void Select(bool s) {
			if (selected == s) return;
			selected = s;
			SetNodeColors();
		}

		/// <summary>
		/// The node must not be null here. The constructor always sets it before this runs.
		/// </summary>
		protected void SetNodeColors()	{
			if (!selected) {
				node.BackColor = UIPalette.Singleton.LightStripe;
				node.ForeColor = UIPalette.Singleton.ItemText;
			}
			else {
				node.BackColor = UIPalette.Singleton.OrangeSelection;
				node.ForeColor = UIPalette.Singleton.ItemText;
			}
		}

		public void ToggleSelection() {
			Select(! selected);
		}
	}

	///<summary>
	///Extra information for My Computer browser.
	///</summary>
	public class XNodeExtra : NodeExtra
	{
		protected	FolderItem fi;

		///<summary>Creates a new instance of XNodeExtra.</summary>
		public XNodeExtra(TreeNode n): base(n) {
		}

		/// <summary>
		/// This is the shell item behind the node. It is null for placeholder nodes and for a
		/// Desktop node whose folder was not matched.
		/// </summary>
		public FolderItem Fi {
			get { return fi; }
			set { fi = value; }
		}
	}

	///<summary>
	///A type-safe collection of shell node extras
	///</summary>
	public class NodeExtraCollection : System.Collections.CollectionBase
	{
		///<summary>
		///Indexer for node extras
		///</summary>
		public NodeExtra this[int index] {
			get {
				return(NodeExtra) List[index];
			}
			set {
				List[index] = value;
			}
		}
        
		public int Add(NodeExtra value) {
			int r = List.Add(value);
			return r;
		}

		public int IndexOf(NodeExtra value) {
			return List.IndexOf(value);
		}

		public void Insert(int index, NodeExtra value) {
			List.Insert(index, value);
		}

		public void Remove(NodeExtra value) {
			List.Remove(value);
		}

		public bool Contains(NodeExtra value) {
			return List.Contains(value);
		}

		/// <summary>
		/// These checks reject anything that is not a NodeExtra at insert, remove, set and validate
		/// time, so the casts in the indexer and in foreach loops cannot fail on wrong types.
		/// </summary>
		protected override void OnInsert(int index, Object value)
		{
			if (!(value is NodeExtra)) {
				throw new ArgumentException("value must be of type NodeExtra", "value");
			}
		}
		protected override void OnRemove(int index, Object value)
		{
			if (!(value is NodeExtra)) {
				throw new ArgumentException("value must be of type NodeExtra", "value");
			}
		}
		protected override void OnSet(int index,Object oldValue, Object newValue)
		{
			if (!(newValue is NodeExtra)) {
				throw new ArgumentException("newValue must be of type NodeExtra", "newValue");
			}
		}
		protected override void OnValidate(Object value)
		{
			if (!(value is NodeExtra))	{
				throw new ArgumentException("value must be of type NodeExtra");
			}

		}
	}
}
