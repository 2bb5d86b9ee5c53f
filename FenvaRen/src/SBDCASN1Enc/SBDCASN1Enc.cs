/*
 * Converts a tree of TElDCNode objects to and from an ASN.1 tag tree and offers one shared
 * instance of that converter. Encode builds the tags in memory through the recursive SaveNode and
 * writes them to a stream. Decode reads a stream and passes its first SEQUENCE to the recursive
 * LoadNode, which fills the given root. Each node is a SEQUENCE holding, in fixed order, an
 * optional [0] name, an optional [1] value, an optional [2] list of parameter pairs and an
 * optional [3] list of child nodes, with all text in UTF-8.
 */
namespace SBDCASN1Enc
{
	using System.Runtime.InteropServices;
	#region Import Section
	using System;
	using SBConstants;
	using SBUtils;
	using SBASN1Tree;
	using SBStrUtils;
	using SBDCEnc;
	#endregion
	#region Used Types
	#endregion
	
	#region Global Constants
	#endregion
	
	#region Global Variables
	
	[ComVisible(true)]
	public class __Global 
	{
		/// <summary>
		/// Message for every structural error raised while loading.
		/// </summary>
		internal const string SInvalidNode = "Invalid node";
		
		/// <summary>
		/// Null until the first DCASN1Encoding call, then the cached instance.
		/// </summary>
		internal static TElDCEncoding G_DCASN1Encoding = null;
		/// <summary>
		/// Creates the encoder and registers it with the SBUtils global object registry on the
		/// first call; later calls return that same object.
		/// </summary>
		public static TElDCEncoding DCASN1Encoding()
		{
			if (G_DCASN1Encoding == null)
			{
				G_DCASN1Encoding = new TElDCASN1Encoding();
				SBUtils.__Global.RegisterGlobalObject(G_DCASN1Encoding);
			}
			
			return G_DCASN1Encoding;
		}
		
	}
	
	#endregion
	#region Types declaration
	#endregion
	#region Class Forward declarations
	#endregion
	#region Class Unit
	[ComVisible(true)]
	public class Unit : __Global
	{
	}
	#endregion
	[ComVisible(true)]
	public class TElDCASN1Encoding : TElDCEncoding
	{
		
		protected void LoadNode(TElASN1ConstrainedTag Elem, TElDCNode Node)
		{
			// 48 is the ASN.1 SEQUENCE tag, so any other outer tag is rejected.
			if (Elem.TagId != 48)
			{
				throw new EElDCEncodingError(__Global.SInvalidNode);
			}
			
			// i is the next unread field. Each optional part is tested at i and consumes the field
			// only if its tag matches, so parts must come in the order name, value, params,
			// children. Example: a node with only [1] and [3] reads [1] at i=0, reads [3] at i=1
			// and ends with i=2 equal to Count.
			int i = 0;
			if (i < Elem.Count && Elem.GetField(i).CheckType(128, false))
			{
				// Name is set only when [0] is present; otherwise the node keeps its existing
				// Name.
				Node.Name = SBStrUtils.__Global.UTF8ToStr(TElASN1CustomTag.AsSimpleTag(Elem.GetField(i)).Content);
				i++;
			}
			
			if (i < Elem.Count && Elem.GetField(i).CheckType(129, false))
			{
				Node.Value = SBStrUtils.__Global.UTF8ToStr(TElASN1CustomTag.AsSimpleTag(Elem.GetField(i)).Content);
				i++;
			}
			
			
			TElASN1ConstrainedTag tags;
			// 162 is the constructed context tag [2]. Each entry must be a SEQUENCE of one or two
			// UTF8String fields (tag 12).
			if (i < Elem.Count && Elem.GetField(i).CheckType(162, true))
			{
				tags = TElASN1CustomTag.AsConstrainedTag(Elem.GetField(i));
				for (int last = tags.Count - 1, j = 0; j <= last; j++)
				{
					if (tags.GetField(j).CheckType(48, true))
					{
						TElASN1ConstrainedTag tag = TElASN1CustomTag.AsConstrainedTag(tags.GetField(j));
						
						if (tag.Count < 1 || tag.Count > 2 || !tag.GetField(0).CheckType(12, false))
						{
							throw new EElDCEncodingError(__Global.SInvalidNode);
						}
						
						string name = SBStrUtils.__Global.UTF8ToStr(TElASN1CustomTag.AsSimpleTag(tag.GetField(0)).Content);
						string val;
						if (tag.Count == 2)
						{
							if (!tag.GetField(1).CheckType(12, false))
							{
								throw new EElDCEncodingError(__Global.SInvalidNode);
							}
							
							val = SBStrUtils.__Global.UTF8ToStr(TElASN1CustomTag.AsSimpleTag(tag.GetField(1)).Content);
						}
						else
						{
							// A pair with no second field is stored as "name=" with an empty
							// value.
							val = "";
						}
						
						// Parameters are kept flat as name=value strings; SaveNode splits them
						// back with StringSplitPV.
						string p = name + "=" + val;
						Node.Params.Add(p);
					}
					else
					{
						throw new EElDCEncodingError(__Global.SInvalidNode);
					}
				}
				i++;
			}
			
			// 163 is the constructed tag [3]. Each child SEQUENCE adds a new child node and
			// recurses, so the recursion depth follows the nesting depth.
			if (i < Elem.Count && Elem.GetField(i).CheckType(163, true))
			{
				tags = TElASN1CustomTag.AsConstrainedTag(Elem.GetField(i));
				for (int last = tags.Count - 1, j = 0; j <= last; j++)
				{
					if (!tags.GetField(j).CheckType(48, true))
					{
						throw new EElDCEncodingError(__Global.SInvalidNode);
					}
					int n = Node.AddNode();
					LoadNode(TElASN1CustomTag.AsConstrainedTag(tags.GetField(j)), Node[n]);
				}
				i++;
			}
			
			// A field left over after the four optional parts is unknown or out of order, so it is
			// rejected.
			if (i < Elem.Count)
			{
				throw new EElDCEncodingError(__Global.SInvalidNode);
			}
			
		}
		
		/// <summary>
		/// Turns Elem into the SEQUENCE for Node. Only non-empty parts are written, in the order
		/// LoadNode expects.
		/// </summary>
		protected void SaveNode(TElASN1ConstrainedTag Elem, TElDCNode Node)
		{
			Elem.TagId = 48;
			// A null or empty Name writes nothing, so on load the target's Name is left as it was
			// rather than set to empty.
			if ((Node.Name != null ? Node.Name.Length : 0) > 0)
			{
				TElASN1SimpleTag tag = TElASN1CustomTag.AsSimpleTag(Elem.GetField(Elem.AddField(false)));
				tag.TagId = 128;
				tag.Content = SBStrUtils.__Global.StrToUTF8(Node.Name);
			}
			
			if ((Node.Value != null ? Node.Value.Length : 0) > 0)
			{
				TElASN1SimpleTag tag = TElASN1CustomTag.AsSimpleTag(Elem.GetField(Elem.AddField(false)));
				tag.TagId = 129;
				tag.Content = SBStrUtils.__Global.StrToUTF8(Node.Value);
			}
			
			
			TElASN1ConstrainedTag b;
			if (Node.Params.Count > 0)
			{
				b = TElASN1CustomTag.AsConstrainedTag(Elem.GetField(Elem.AddField(true)));
				b.TagId = 162;
				for (int last = Node.Params.Count - 1, i = 0; i <= last; i++)
				{
					string par = Node.Params[i];
					string name;
					string val;


					SBStrUtils.__Global.StringSplitPV(par, out name, out val);
					TElASN1ConstrainedTag tags = TElASN1CustomTag.AsConstrainedTag(b.GetField(b.AddField(true)));
					tags.TagId = 48;
					TElASN1SimpleTag tag = TElASN1CustomTag.AsSimpleTag(tags.GetField(tags.AddField(false)));
					tag.TagId = 12;
					tag.Content = SBStrUtils.__Global.StrToUTF8(name);
					// An empty value omits the second UTF8String; LoadNode then restores the
					// parameter as "name=".
					if ((val != null ? val.Length : 0) > 0)
					{
						tag = TElASN1CustomTag.AsSimpleTag(tags.GetField(tags.AddField(false)));
						tag.TagId = 12;
						tag.Content = SBStrUtils.__Global.StrToUTF8(val);
					}
					
				}
			}
			
			if (Node.NodeCount > 0)
			{
				b = TElASN1CustomTag.AsConstrainedTag(Elem.GetField(Elem.AddField(true)));
				b.TagId = 163;
				for (int last = Node.NodeCount - 1, i = 0; i <= last; i++)
				{
					TElASN1ConstrainedTag tags = TElASN1CustomTag.AsConstrainedTag(b.GetField(b.AddField(true)));
					// Each child gets its own SEQUENCE inside [3], in the same order as the node's
					// children.
					SaveNode(tags, Node[i]);
				}
			}
			
		}
		
		public override void Encode(TElDCNode Root, System.IO.Stream Stream)
		{
			TElASN1ConstrainedTag @out = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				SaveNode(@out, Root);
				@out.SaveToStream(Stream);
			}
			finally
			{
				object freed = @out;
				SBUtils.__Global.FreeAndNil(ref freed);
				@out = (TElASN1ConstrainedTag)freed;
			}
		}
		
		/// <summary>
		/// Only field 0 of the loaded data is used. With no fields, or a first field that is not a
		/// SEQUENCE, Root is left untouched and no error is raised. A malformed node makes LoadNode
		/// throw EElDCEncodingError, possibly after Root has been partly filled.
		/// </summary>
		public override void Decode(TElDCNode Root, System.IO.Stream Stream, int Count)
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				tag.LoadFromStream(Stream, 0);
				if (tag.Count > 0 && tag.GetField(0).CheckType(48, true))
				{
					LoadNode(TElASN1CustomTag.AsConstrainedTag(tag.GetField(0)), Root);
				}
			}
			finally
			{
				object freed = tag;
				SBUtils.__Global.FreeAndNil(ref freed);
				tag = (TElASN1ConstrainedTag)freed;
			}
		}
		
		public override string GetName()
		{
			return "ASN.1";
		}
		
		public override string GetDescription()
		{
			return "ASN.1 DC encoding";
		}
	}
}
