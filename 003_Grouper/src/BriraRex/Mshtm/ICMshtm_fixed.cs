/*
 * Declares managed views of MSHTML element interfaces, so code can reach element members beyond
 * the base IHTMLElement. IHTMLElement2 extends IHTMLElement, IHTMLElement3 extends both, and
 * IHTMLObjectElement extends IHTMLElement with one accessor for an embedded object. Every member
 * carries a DispId, and string, variant and interface results carry MarshalAs hints. A caller
 * holding an element casts it to the level it needs and then calls members through those numbers.
 * Nothing here keeps state or runs logic; the element object behind the cast supplies every
 * result.
 */
namespace BriraRex.Mshtm 
{
	#region Imports

	using System;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	#endregion

	/// <summary>
	/// Casting an element to this interface depends on this Guid, and member calls depend on the
	/// DispIds below. Changing either leaves the C# compiling but points the calls at the wrong
	/// identity or member.
	/// </summary>
	[Guid ("3050F434-98B5-11CF-BB82-00AA00BDCE0B"),
	TypeLibType ((short) 4160)]
	public interface IHTMLElement2 : IHTMLElement 
	{
		/// <summary>
		/// Getter only; the BStr hint converts the returned COM string into a managed string.
		/// </summary>
		[DispId (-2147417073)]
		string scopeName
		{
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// setCapture and releaseCapture are declared as a pair, and neither returns a value.
		/// </summary>
		[DispId (-2147417072)]
		void setCapture (bool containerCapture);

		[DispId (-2147417071)]
		void releaseCapture ();

		/// <summary>
		/// Event handler slots like this one are typed object and marshalled as a VARIANT
		/// (UnmanagedType.Struct). The caller must check the runtime type of what the getter
		/// returns. The same pattern repeats for every on* property in this file.
		/// </summary>
		[DispId (-2147412066)]
		object onlosecapture
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}


		[DispId (-2147417070)]
		[return: MarshalAs (UnmanagedType.BStr)]
		string componentFromPoint (int x, int y);

		[DispId (-2147417069)]
		void doScroll (
			object component);

		[DispId (-2147412081)]
		object onscroll
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412063)]
		object ondrag
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412062)]
		object ondragend
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412061)]
		object ondragenter
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412060)]
		object ondragover
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412059)]
		object ondragleave
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412058)]
		object ondrop
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412054)]
		object onbeforecut
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412057)]
		object oncut
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412053)]
		object onbeforecopy
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412056)]
		object oncopy
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412052)]
		object onbeforepaste
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412055)]
		object onpaste
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		/// <summary>
		/// currentStyle comes back as a plain COM interface typed object, so the caller casts it to
		/// the style interface it wants.
		/// </summary>
		[DispId (-2147417105)]
		object currentStyle
		{
			[return: MarshalAs (UnmanagedType.Interface)]
			get;
		}

		[DispId (-2147412065)]
		object onpropertychange
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		/// <summary>
		/// getClientRects and getBoundingClientRect also return untyped interface pointers that
		/// need a cast before use.
		/// </summary>
		[DispId (-2147417068)]
		[return: MarshalAs (UnmanagedType.Interface)]
		object getClientRects ();

		[DispId (-2147417067)]
		[return: MarshalAs (UnmanagedType.Interface)]
		object getBoundingClientRect ();

		/// <summary>
		/// setExpression, getExpression and removeExpression all take the same propname string as
		/// their key. getExpression returns a VARIANT-marshalled object.
		/// </summary>
		[DispId (-2147417608)]
		void setExpression (
			string propname,
			string expression,
			string language);

		[DispId (-2147417607)]
		[return: MarshalAs (UnmanagedType.Struct)]
		object getExpression (string propname);

		[DispId (-2147417606)]
		bool removeExpression (string propname);

		/// <summary>
		/// tabIndex is a 16-bit short, not an int, so only values from -32768 to 32767 can be
		/// assigned.
		/// </summary>
		[DispId (-2147418097)]
		short tabIndex
		{
			get;
			set;
		}

		[DispId (-2147416112)]
		void focus ();

		[DispId (-2147416107)]
		string accessKey
		{
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
			set;
		}

		[DispId (-2147412097)]
		object onblur
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412098)]
		object onfocus
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412076)]
		object onresize
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147416110)]
		void blur ();

		[DispId (-2147416095)]
		void addFilter (object pUnk);

		[DispId (-2147416094)]
		void removeFilter (object pUnk);

		/// <summary>
		/// The client* metrics are read-only ints. Of the scroll* metrics below, only scrollTop and
		/// scrollLeft can be set.
		/// </summary>
		[DispId (-2147416093)]
		int clientHeight
		{
			get;
		}

		[DispId (-2147416092)]
		int clientWidth
		{
			get;
		}

		[DispId (-2147416091)]
		int clientTop
		{
			get;
		}

		[DispId (-2147416090)]
		int clientLeft
		{
			get;
		}

		/// <summary>
		/// attachEvent and detachEvent take the same pair of arguments, an event name string and a
		/// handler object. Only attachEvent reports a bool result.
		/// </summary>
		[DispId (-2147417605)]
		bool attachEvent (
			string _event,
			object pdisp);

		[DispId (-2147417604)]
		void detachEvent (
			string _event,
            object pdisp);

		[DispId (-2147412996)]
		object readyState
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
		}

		[DispId (-2147412087)]
		object onreadystatechange
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412050)]
		object onrowsdelete
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412049)]
		object onrowsinserted
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412048)]
		object oncellchange
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412995)]
		string dir
		{
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
			set;
		}

		/// <summary>
		/// createControlRange is marshalled as IDispatch rather than Interface, so its result
		/// supports late-bound calls.
		/// </summary>
		[DispId (-2147417056)]
		[return: MarshalAs (UnmanagedType.IDispatch)]
		object createControlRange ();

		[DispId (-2147417055)]
		int scrollHeight
		{
			get;
		}

		[DispId (-2147417054)]
		int scrollWidth
		{
			get;
		}

		[DispId (-2147417053)]
		int scrollTop
		{
			get;
			set;
		}

		[DispId (-2147417052)]
		int scrollLeft
		{
			get;
			set;
		}

		[DispId (-2147417050)]
		void clearAttributes ();

		/// <summary>
		/// This one-argument mergeAttributes and the two-argument overload in IHTMLElement3 have
		/// different DispIds, so they are separate members even though they share a name.
		/// </summary>
		[DispId (-2147417049)]
		void mergeAttributes (
			IHTMLElement mergeThis);

		[DispId (-2147412047)]
		object oncontextmenu
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147417043)]
		[return: MarshalAs (UnmanagedType.Interface)]
		IHTMLElement insertAdjacentElement (
			string where,
			IHTMLElement insertedElement);


		[DispId (-2147417047)]
		[return: MarshalAs (UnmanagedType.Interface)]
		IHTMLElement applyElement (
			IHTMLElement apply,
			string where);

		[DispId (-2147417042)]
		[return: MarshalAs (UnmanagedType.BStr)]
		string getAdjacentText (string where);

		[DispId (-2147417041)]
		[return: MarshalAs (UnmanagedType.BStr)]
		string replaceAdjacentText (
			string where,
			string newText);

		[DispId (-2147417040)]
		bool canHaveChildren
		{
			get;
		}

		/// <summary>
		/// addBehavior returns an int and takes its factory object by ref. removeBehavior takes an
		/// int cookie of the same type, so the caller keeps the value from addBehavior to pass
		/// back.
		/// </summary>
		[DispId (-2147417032)]

		int addBehavior (
			string bstrUrl,
			ref object pvarFactory);


		[DispId (-2147417031)]
		bool removeBehavior (
			int cookie);

		[DispId (-2147417048)]
		object runtimeStyle
		{
			[return: MarshalAs (UnmanagedType.Interface)]
			get;
		}

		[DispId (-2147417030)]
		object behaviorUrns
		{
			[return: MarshalAs (UnmanagedType.IDispatch)]
			get;
		}

		[DispId (-2147417029)]
		string tagUrn
		{
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
			set;
		}

		[DispId (-2147412043)]
		object onbeforeeditfocus
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147417028)]
		int readyStateValue
		{
			get;
		}

		/// <summary>
		/// getElementsByTagName returns an untyped interface, which the caller casts to a
		/// collection type before reading it.
		/// </summary>
		[DispId (-2147417027)]
		[return: MarshalAs (UnmanagedType.Interface)]
		object getElementsByTagName (
			string v);
	}

	/// <summary>
	/// IHTMLElement3 lists IHTMLElement2 and IHTMLElement as bases, although IHTMLElement is
	/// already implied through IHTMLElement2. An object cast to this type also exposes every member
	/// declared above.
	/// </summary>
	[Guid ("3050F673-98B5-11CF-BB82-00AA00BDCE0B"),
	TypeLibType ((short) 4160)]
	public interface IHTMLElement3 : IHTMLElement2, IHTMLElement 
	{
		/// <summary>
		/// This overload adds a flags VARIANT passed by ref, so the element can write a new value
		/// back into the caller's variable.
		/// </summary>
		[DispId (-2147417016)]
		void mergeAttributes (
			IHTMLElement mergeThis,
			ref object pvarFlags);

		[DispId (-2147417015)]
		bool isMultiLine
		{
			get;
		}

		[DispId (-2147417014)]
		bool canHaveHTML
		{
			get;
		}

		[DispId (-2147412039)]
		object onlayoutcomplete
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412038)]
		object onpage
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147417012)]
		bool inflateBlock
		{
			get;
			set;
		}

		[DispId (-2147412035)]
		object onbeforedeactivate
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147417011)]
		void setActive ();

		/// <summary>
		/// contentEditable is a settable string, while isContentEditable below is a read-only bool
		/// at its own DispId.
		/// </summary>
		[DispId (-2147412950)]
		string contentEditable
		{
			[return: MarshalAs (UnmanagedType.BStr)]
			get;
			set;
		}

		[DispId (-2147417010)]
		bool isContentEditable
		{
			get;
		}

		[DispId (-2147412949)]
		bool hideFocus
		{
			get;
			set;
		}
        
		/// <summary>
		/// disabled is settable, while isDisabled below is read-only and bound to a different
		/// DispId.
		/// </summary>
		[DispId (-2147418036)]
		bool disabled
		{
			get;
			set;
		}

		[DispId (-2147417007)]
		bool isDisabled
		{
			get;
		}

		[DispId (-2147412034)]
		object onmove
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412033)]
		object oncontrolselect
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		/// <summary>
		/// FireEvent takes the event object by ref, so the VARIANT the caller passed may be
		/// replaced on return. The bool result comes back unchanged.
		/// </summary>
		[DispId (-2147417006)]
		bool FireEvent (
			string bstrEventName,
			ref object pvarEventObject);

		[DispId (-2147412029)]
		object onresizestart
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412028)]
		object onresizeend
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412031)]
		object onmovestart
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412030)]
		object onmoveend
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412027)]
		object onmouseenter
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412026)]
		object onmouseleave
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412025)]
		object onactivate
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147412024)]
		object ondeactivate
		{
			[return: MarshalAs (UnmanagedType.Struct)]
			get;
			set;
		}

		[DispId (-2147417005)]
		bool dragDrop ();

		[DispId (-2147417004)]
		int glyphMode
		{
			get;
		}
	}

	/// <summary>
	/// A caller first casts an element to IHTMLObjectElement, then calls GetObject. It then casts
	/// the returned interface to whatever the embedded object implements.
	/// </summary>
	[Guid ("3050f24f-98b5-11cf-bb82-00aa00bdce0b"),
	TypeLibType ((short) 4160)]
	public interface IHTMLObjectElement : IHTMLElement {
		/// <summary>
		/// The DispId here must be MSHTML's for the element's object, because calls are bound by
		/// this number alone.
		/// </summary>
		[DispId (-2147415111)]
		[return: MarshalAs (UnmanagedType.Interface)]
		object GetObject ();
	}

}
