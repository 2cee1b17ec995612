/*
 * Maps four data types (GameData, Level2, Pack2, Root) to and from the protobuf wire format by
 * hand, as a protobuf-net TypeModel. A type is resolved to an integer key by its position in
 * knownTypes, and the Serialize and Deserialize overrides switch on that key to one of the paired
 * static Write and Read methods. Root nests a GameData and arrays of Pack2, and Pack2 nests an
 * array of Level2. Writing a Root therefore recurses through Write for each child inside a
 * length-prefixed sub-item, and reading recurses through Read the same way. Each Read merges into
 * an object it is given, or creates one, and appends to existing arrays rather than replacing
 * them.
 */
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;

/// <summary>
/// Sealed model whose only added state is the static knownTypes table, so it adds no per-instance
/// state beyond what TypeModel itself holds.
/// </summary>
public sealed class DataBuilder : TypeModel {
	/// <summary>
	/// Needs no setup of its own, because all type information lives in the static table filled by
	/// the static constructor.
	/// </summary>
	public DataBuilder() {
	}

	/// <summary>
	/// Each type's position in this array is its key: GameData 0, Level2 1, Pack2 2, Root 3. The
	/// case labels in Serialize and Deserialize depend on this exact order, so inserting or
	/// reordering entries must be matched there.
	/// </summary>
	private static readonly Type[] knownTypes;

	/// <summary>
	/// Runs once before DataBuilder is first used, so knownTypes is filled before GetKeyImpl can
	/// search it.
	/// </summary>
	static DataBuilder() {
		DataBuilder.knownTypes = new Type[] { typeof (global::Data.GameData), typeof (global::Data.Level2), typeof (global::Data.Pack2), typeof (global::Data.Root) };
	}

	/// <summary>
	/// Emits the GameData fields in ascending field-number order and skips any that hold a default
	/// value, so a GameData with null strings and a zero dataInt writes no bytes.
	/// </summary>
	private static void Write(global::Data.GameData obj, ProtoBuf.ProtoWriter dest) {
		// Only the exact type is accepted; an instance of a subclass goes to
		// ThrowUnexpectedSubtype instead of being written with just the base fields.
		if (obj.GetType () != typeof (global::Data.GameData))
		ThrowUnexpectedSubtype (typeof (global::Data.GameData), obj.GetType ());
		string dataString = obj.dataString;
		// A null string is left out entirely, while an empty string is still written as a header
		// followed by a zero length.
		if (dataString != null) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (1, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString (dataString, dest);
		}
		int dataInt = obj.dataInt;
		// Zero is left out, so on read an absent field 2 leaves dataInt at whatever value the
		// GameData constructor gave it. A negative value is written by WriteInt32 as a ten-byte
		// varint.
		if (dataInt != 0) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (2, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32 (dataInt, dest);
		}
		string key = obj.key;
		if (key != null) {
			// key uses field number 100 here, as it does in Level2 and Pack2; the Read methods
			// match on that number, so it must stay the same on both sides.
			ProtoBuf.ProtoWriter.WriteFieldHeader (100, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString (key, dest);
		}
	}
	/// <summary>
	/// Reads fields until ReadFieldHeader returns zero, which marks the end of the current message
	/// or sub-item. obj may be an existing instance to merge into: fields that are present
	/// overwrite it, and absent ones keep their values.
	/// </summary>
	private static global::Data.GameData Read(global::Data.GameData obj, ProtoBuf.ProtoReader source) {
		int field;
		while ((field = source.ReadFieldHeader ()) > 0)
			switch (field) {
				case 1:
					// The instance is created on the first field and registered with the reader
					// through NoteObject before any value is read into it.
					if (obj == null) {
						global::Data.GameData created = new global::Data.GameData ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					// All switch sections share one scope, so text is declared here and then
					// reused, with a fresh value, by case 100.
					string text = source.ReadString ();
					// A null result leaves dataString as it was rather than clearing it.
					if (text != null)
						obj.dataString = text;
					break;
				case 2:
					if (obj == null) {
						global::Data.GameData created = new global::Data.GameData ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					// When field 2 is present, any value overwrites dataInt, including zero, even
					// though the writer never emits zero.
					obj.dataInt = source.ReadInt32 ();
					break;
				case 100:
					if (obj == null) {
						global::Data.GameData created = new global::Data.GameData ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					text = source.ReadString ();
					if (text != null)
						obj.key = text;
					break;
				// A field number not listed above is skipped whole, whatever its wire type, so a
				// stream that carries extra fields still loads.
				default:
					if (obj == null) {
						global::Data.GameData created = new global::Data.GameData ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					source.SkipField ();
					break;
			}
		// Reached when the message had no fields at all, such as an empty sub-item. A default
		// GameData is still returned, so Read never returns null.
		if (obj == null) {
			global::Data.GameData created = new global::Data.GameData ();
			ProtoBuf.ProtoReader.NoteObject (created, source);
			obj = created;
		}
		return obj;
	}
	/// <summary>
	/// Writes each array as repeated, unpacked entries with one field header per element; for x =
	/// {3, 7} it emits header 1, 3, header 1, 7. Int and bool arrays use varints and float arrays
	/// use Fixed32. A null array and an empty array both write nothing, so a reader cannot tell
	/// them apart.
	/// </summary>
	private static void Write(global::Data.Level2 obj, ProtoBuf.ProtoWriter dest) {
		if (obj.GetType () != typeof (global::Data.Level2))
		ThrowUnexpectedSubtype (typeof (global::Data.Level2), obj.GetType ());
		int[] x = obj.x;
		if (x != null)
			foreach (int item in x) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (1, ProtoBuf.WireType.Variant, dest);
				ProtoBuf.ProtoWriter.WriteInt32 (item, dest);
			}
		int[] y = obj.y;
		if (y != null)
			foreach (int item2 in y) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (2, ProtoBuf.WireType.Variant, dest);
				ProtoBuf.ProtoWriter.WriteInt32 (item2, dest);
			}
		// Each bool costs one header byte plus a one-byte varint holding 0 or 1.
		bool[] isBezier = obj.isBezier;
		if (isBezier != null)
			foreach (bool item3 in isBezier) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (3, ProtoBuf.WireType.Variant, dest);
				ProtoBuf.ProtoWriter.WriteBoolean (item3, dest);
			}
		// Each float is written as four little-endian bytes after its header. A header for fields
		// 4 to 7 fits in one byte, so every bezier coordinate costs five bytes.
		float[] bezierax = obj.bezierax;
		if (bezierax != null)
			foreach (float item4 in bezierax) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (4, ProtoBuf.WireType.Fixed32, dest);
				ProtoBuf.ProtoWriter.WriteSingle (item4, dest);
			}
		float[] bezieray = obj.bezieray;
		if (bezieray != null)
			foreach (float item5 in bezieray) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (5, ProtoBuf.WireType.Fixed32, dest);
				ProtoBuf.ProtoWriter.WriteSingle (item5, dest);
			}
		float[] bezierbx = obj.bezierbx;
		if (bezierbx != null)
			foreach (float item6 in bezierbx) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (6, ProtoBuf.WireType.Fixed32, dest);
				ProtoBuf.ProtoWriter.WriteSingle (item6, dest);
			}
		float[] bezierby = obj.bezierby;
		if (bezierby != null)
			foreach (float item7 in bezierby) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (7, ProtoBuf.WireType.Fixed32, dest);
				ProtoBuf.ProtoWriter.WriteSingle (item7, dest);
			}
		float offsetx = obj.offsetx;
		// offsetx is skipped when it equals 0. Because -0.0 == 0 in C#, negative zero is dropped
		// as well, while NaN compares unequal to 0 and is written.
		if (offsetx != 0) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (8, ProtoBuf.WireType.Fixed32, dest);
			ProtoBuf.ProtoWriter.WriteSingle (offsetx, dest);
		}
		float offsety = obj.offsety;
		if (offsety != 0) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (9, ProtoBuf.WireType.Fixed32, dest);
			ProtoBuf.ProtoWriter.WriteSingle (offsety, dest);
		}
		string tag = obj.tag;
		// A null tag is omitted; any other string, even an empty one, is written.
		if (tag != null) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (10, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString (tag, dest);
		}
		int[] forbidden = obj.forbidden;
		// forbidden and dualWay below use the same unpacked varint form as x and y, under fields
		// 11 and 12.
		if (forbidden != null)
			foreach (int item8 in forbidden) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (11, ProtoBuf.WireType.Variant, dest);
				ProtoBuf.ProtoWriter.WriteInt32 (item8, dest);
			}
		int[] dualWay = obj.dualWay;
		if (dualWay != null)
			foreach (int item9 in dualWay) {
				ProtoBuf.ProtoWriter.WriteFieldHeader (12, ProtoBuf.WireType.Variant, dest);
				ProtoBuf.ProtoWriter.WriteInt32 (item9, dest);
			}
		string key = obj.key;
		if (key != null) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (100, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString (key, dest);
		}
	}
	/// <summary>
	/// Merges fields into obj. Each array field accepts both encodings a protobuf writer may
	/// produce, packed and unpacked, and appends the decoded values after any values the array
	/// already holds.
	/// </summary>
	private static global::Data.Level2 Read(global::Data.Level2 obj, ProtoBuf.ProtoReader source) {
		int field;
		while ((field = source.ReadFieldHeader ()) > 0)
			switch (field) {
				case 1:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					// The current array is captured before reading so that the decoded values can
					// be appended to it instead of replacing it.
					int[] x = obj.x;
					List<int> xList = new List<int> ();
					// Any wire type other than String means unpacked values. The first value is
					// read under the header already consumed, then TryReadFieldHeader takes each
					// directly following header with the same field number and stops at the first
					// different one.
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							xList.Add (source.ReadInt32 ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						// String wire type means a packed block. StartSubItem limits reading to
						// its length prefix, HasSubValue reports values until that length is used
						// up, and EndSubItem returns the reader to the enclosing message.
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Variant, source))
							xList.Add (source.ReadInt32 ());
						ProtoBuf.ProtoReader.EndSubItem (token, source);
					}
					int xSize;
					int xOffset;
					// Offset and size are both the old length; with no existing array both are 0
					// and nothing is copied.
					if (x == null)
						xSize = (xOffset = 0);
					else
						xSize = (xOffset = x.Length);
					// Example: x already holds {5, 6} and this run decoded {1, 2, 3}, so newX has
					// length 5. The old values fill indices 0 to 1 and the new ones 2 to 4, giving
					// {5, 6, 1, 2, 3}. Runs of the same field separated by other fields therefore
					// accumulate.
					int[] newX = new int[xSize + xList.Count];
					if (xOffset != 0)
						x.CopyTo (newX, 0);
					xList.CopyTo (newX, xOffset);
					// obj.x always receives a new array, so any other reference to the previous
					// array still sees its old contents.
					obj.x = newX;
					break;
				// y goes through the same unpacked-or-packed read and append as x.
				case 2:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					int[] y = obj.y;
					List<int> yList = new List<int> ();
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							yList.Add (source.ReadInt32 ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						ProtoBuf.SubItemToken token2 = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Variant, source))
							yList.Add (source.ReadInt32 ());
						ProtoBuf.ProtoReader.EndSubItem (token2, source);
					}
					int ySize;
					int yOffset;
					if (y == null)
						ySize = (yOffset = 0);
					else
						ySize = (yOffset = y.Length);
					int[] newY = new int[ySize + yList.Count];
					if (yOffset != 0)
						y.CopyTo (newY, 0);
					yList.CopyTo (newY, yOffset);
					obj.y = newY;
					break;
				// isBezier is read the same way with ReadBoolean. A packed block of bools holds
				// varints, hence WireType.Variant in HasSubValue.
				case 3:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					bool[] isBezier = obj.isBezier;
					List<bool> isBezierList = new List<bool> ();
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							isBezierList.Add (source.ReadBoolean ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						ProtoBuf.SubItemToken token3 = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Variant, source))
							isBezierList.Add (source.ReadBoolean ());
						ProtoBuf.ProtoReader.EndSubItem (token3, source);
					}
					int isBezierSize;
					int isBezierOffset;
					if (isBezier == null)
						isBezierSize = (isBezierOffset = 0);
					else
						isBezierSize = (isBezierOffset = isBezier.Length);
					bool[] newIsBezier = new bool[isBezierSize + isBezierList.Count];
					if (isBezierOffset != 0)
						isBezier.CopyTo (newIsBezier, 0);
					isBezierList.CopyTo (newIsBezier, isBezierOffset);
					obj.isBezier = newIsBezier;
					break;
				// The four bezier arrays hold floats, and in a packed block each float is Fixed32,
				// so HasSubValue is asked about Fixed32 rather than Variant.
				case 4:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					float[] bezierax = obj.bezierax;
					List<float> bezieraxList = new List<float> ();
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							bezieraxList.Add (source.ReadSingle ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						ProtoBuf.SubItemToken token4 = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Fixed32, source))
							bezieraxList.Add (source.ReadSingle ());
						ProtoBuf.ProtoReader.EndSubItem (token4, source);
					}
					int bezieraxSize;
					int bezieraxOffset;
					if (bezierax == null)
						bezieraxSize = (bezieraxOffset = 0);
					else
						bezieraxSize = (bezieraxOffset = bezierax.Length);
					float[] newBezierax = new float[bezieraxSize + bezieraxList.Count];
					if (bezieraxOffset != 0)
						bezierax.CopyTo (newBezierax, 0);
					bezieraxList.CopyTo (newBezierax, bezieraxOffset);
					obj.bezierax = newBezierax;
					break;
				case 5:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					float[] bezieray = obj.bezieray;
					List<float> bezierayList = new List<float> ();
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							bezierayList.Add (source.ReadSingle ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						ProtoBuf.SubItemToken token5 = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Fixed32, source))
							bezierayList.Add (source.ReadSingle ());
						ProtoBuf.ProtoReader.EndSubItem (token5, source);
					}
					int bezieraySize;
					int bezierayOffset;
					if (bezieray == null)
						bezieraySize = (bezierayOffset = 0);
					else
						bezieraySize = (bezierayOffset = bezieray.Length);
					float[] newBezieray = new float[bezieraySize + bezierayList.Count];
					if (bezierayOffset != 0)
						bezieray.CopyTo (newBezieray, 0);
					bezierayList.CopyTo (newBezieray, bezierayOffset);
					obj.bezieray = newBezieray;
					break;
				// bezierbx repeats the bezierax steps on its own array.
				case 6:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					float[] bezierbx = obj.bezierbx;
					List<float> bezierbxList = new List<float> ();
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							bezierbxList.Add (source.ReadSingle ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						ProtoBuf.SubItemToken token6 = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Fixed32, source))
							bezierbxList.Add (source.ReadSingle ());
						ProtoBuf.ProtoReader.EndSubItem (token6, source);
					}
					int bezierbxSize;
					int bezierbxOffset;
					if (bezierbx == null)
						bezierbxSize = (bezierbxOffset = 0);
					else
						bezierbxSize = (bezierbxOffset = bezierbx.Length);
					float[] newBezierbx = new float[bezierbxSize + bezierbxList.Count];
					if (bezierbxOffset != 0)
						bezierbx.CopyTo (newBezierbx, 0);
					bezierbxList.CopyTo (newBezierbx, bezierbxOffset);
					obj.bezierbx = newBezierbx;
					break;
				// bezierby repeats the bezierax steps on its own array.
				case 7:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					float[] bezierby = obj.bezierby;
					List<float> bezierbyList = new List<float> ();
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							bezierbyList.Add (source.ReadSingle ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						ProtoBuf.SubItemToken token7 = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Fixed32, source))
							bezierbyList.Add (source.ReadSingle ());
						ProtoBuf.ProtoReader.EndSubItem (token7, source);
					}
					int bezierbySize;
					int bezierbyOffset;
					if (bezierby == null)
						bezierbySize = (bezierbyOffset = 0);
					else
						bezierbySize = (bezierbyOffset = bezierby.Length);
					float[] newBezierby = new float[bezierbySize + bezierbyList.Count];
					if (bezierbyOffset != 0)
						bezierby.CopyTo (newBezierby, 0);
					bezierbyList.CopyTo (newBezierby, bezierbyOffset);
					obj.bezierby = newBezierby;
					break;
				// offsetx and offsety are plain overwrites: a later occurrence of field 8 or 9
				// replaces an earlier one, while absence leaves the current value.
				case 8:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					obj.offsetx = source.ReadSingle ();
					break;
				case 9:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					obj.offsety = source.ReadSingle ();
					break;
				case 10:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					// Declared here, text stays in scope for case 100, which reuses it.
					string text = source.ReadString ();
					if (text != null)
						obj.tag = text;
					break;
				// forbidden is read and appended exactly like x.
				case 11:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					int[] forbidden = obj.forbidden;
					List<int> forbiddenList = new List<int> ();
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							forbiddenList.Add (source.ReadInt32 ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						ProtoBuf.SubItemToken token8 = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Variant, source))
							forbiddenList.Add (source.ReadInt32 ());
						ProtoBuf.ProtoReader.EndSubItem (token8, source);
					}
					int forbiddenSize;
					int forbiddenOffset;
					if (forbidden == null)
						forbiddenSize = (forbiddenOffset = 0);
					else
						forbiddenSize = (forbiddenOffset = forbidden.Length);
					int[] newForbidden = new int[forbiddenSize + forbiddenList.Count];
					if (forbiddenOffset != 0)
						forbidden.CopyTo (newForbidden, 0);
					forbiddenList.CopyTo (newForbidden, forbiddenOffset);
					obj.forbidden = newForbidden;
					break;
				// dualWay is read and appended exactly like x.
				case 12:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					int[] dualWay = obj.dualWay;
					List<int> dualWayList = new List<int> ();
					if (source.WireType != ProtoBuf.WireType.String) {
						int fieldNumber = source.FieldNumber;
						do {
							dualWayList.Add (source.ReadInt32 ());
						} while (source.TryReadFieldHeader (fieldNumber));
					} else {
						ProtoBuf.SubItemToken token9 = ProtoBuf.ProtoReader.StartSubItem (source);
						while (ProtoBuf.ProtoReader.HasSubValue (ProtoBuf.WireType.Variant, source))
							dualWayList.Add (source.ReadInt32 ());
						ProtoBuf.ProtoReader.EndSubItem (token9, source);
					}
					int dualWaySize;
					int dualWayOffset;
					if (dualWay == null)
						dualWaySize = (dualWayOffset = 0);
					else
						dualWaySize = (dualWayOffset = dualWay.Length);
					int[] newDualWay = new int[dualWaySize + dualWayList.Count];
					if (dualWayOffset != 0)
						dualWay.CopyTo (newDualWay, 0);
					dualWayList.CopyTo (newDualWay, dualWayOffset);
					obj.dualWay = newDualWay;
					break;
				case 100:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					text = source.ReadString ();
					if (text != null)
						obj.key = text;
					break;
				// An unlisted field is skipped, though it still causes a Level2 to be created.
				default:
					if (obj == null) {
						global::Data.Level2 created = new global::Data.Level2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					source.SkipField ();
					break;
			}
		// A Level2 with no fields still yields a default instance, so Read never returns null.
		if (obj == null) {
			global::Data.Level2 created = new global::Data.Level2 ();
			ProtoBuf.ProtoReader.NoteObject (created, source);
			obj = created;
		}
		return obj;
	}
	/// <summary>
	/// Writes the Pack2 scalars when they are not default, and each non-null Level2 as its own
	/// length-prefixed sub-item under field 3.
	/// </summary>
	private static void Write(global::Data.Pack2 obj, ProtoBuf.ProtoWriter dest) {
		if (obj.GetType () != typeof (global::Data.Pack2))
		ThrowUnexpectedSubtype (typeof (global::Data.Pack2), obj.GetType ());
		int packIdx = obj.packIdx;
		if (packIdx != 0) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (1, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32 (packIdx, dest);
		}
		string name = obj.name;
		if (name != null) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (2, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString (name, dest);
		}
		global::Data.Level2[] levels = obj.levels;
		// Null entries are skipped, so levels {a, null, b} reads back as {a, b} and b moves from
		// index 2 to 1.
		if (levels != null)
			foreach (global::Data.Level2 item in levels)
				if (item != null) {
					ProtoBuf.ProtoWriter.WriteFieldHeader (3, ProtoBuf.WireType.String, dest);
					// StartSubItem and EndSubItem bracket the nested Write so the writer can place
					// the length prefix before the Level2 bytes; the token pairs the two calls and
					// is handed back unchanged.
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem (item, dest);
					Write (item, dest);
					ProtoBuf.ProtoWriter.EndSubItem (token, dest);
				}
		string iapName = obj.iapName;
		if (iapName != null) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (4, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString (iapName, dest);
		}
		string displayName = obj.displayName;
		if (displayName != null) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (5, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString (displayName, dest);
		}
		int difficulty = obj.difficulty;
		// difficulty and requireCoin are left out when zero, like packIdx above.
		if (difficulty != 0) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (6, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32 (difficulty, dest);
		}
		int requireCoin = obj.requireCoin;
		if (requireCoin != 0) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (7, ProtoBuf.WireType.Variant, dest);
			ProtoBuf.ProtoWriter.WriteInt32 (requireCoin, dest);
		}
		string key = obj.key;
		if (key != null) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (100, ProtoBuf.WireType.String, dest);
			ProtoBuf.ProtoWriter.WriteString (key, dest);
		}
	}
	/// <summary>
	/// Merges into obj the same way the other Read methods do, with levels appended and scalars
	/// overwritten.
	/// </summary>
	private static global::Data.Pack2 Read(global::Data.Pack2 obj, ProtoBuf.ProtoReader source) {
		int field;
		while ((field = source.ReadFieldHeader ()) > 0)
			switch (field) {
				case 1:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					obj.packIdx = source.ReadInt32 ();
					break;
				case 2:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					// text, declared here, is shared with cases 4, 5 and 100 through the common
					// switch scope.
					string text = source.ReadString ();
					if (text != null)
						obj.name = text;
					break;
				case 3:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					// Level2 entries are messages, which have no packed form, so each occurrence
					// is one sub-item and the loop keeps reading while the next header is field 3.
					global::Data.Level2[] levels = obj.levels;
					global::Data.Level2[] newLevels;
					List<global::Data.Level2> levelList = new List<global::Data.Level2> ();
					int levelsField = source.FieldNumber;
					do {
						ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem (source);
						// Passing null makes Read create a fresh Level2 for each entry, so
						// repeated entries never merge into each other or into levels already in
						// the array.
						global::Data.Level2 item = DataBuilder.Read ((global::Data.Level2) null, source);
						ProtoBuf.ProtoReader.EndSubItem (token, source);
						levelList.Add (item);
					} while (source.TryReadFieldHeader (levelsField));
					int levelsSize;
					int levelsOffset;
					if (levels == null)
						levelsSize = (levelsOffset = 0);
					else
						levelsSize = (levelsOffset = levels.Length);
					// New levels go after those already in obj.levels; for example, 2 existing
					// plus 3 read gives an array of 5.
					newLevels = new global::Data.Level2[levelsSize + levelList.Count];
					if (levelsOffset != 0)
						levels.CopyTo (newLevels, 0);
					levelList.CopyTo (newLevels, levelsOffset);
					obj.levels = newLevels;
					break;
				case 4:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					text = source.ReadString ();
					if (text != null)
						obj.iapName = text;
					break;
				case 5:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					text = source.ReadString ();
					if (text != null)
						obj.displayName = text;
					break;
				case 6:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					// difficulty and requireCoin take the last value seen for their field.
					obj.difficulty = source.ReadInt32 ();
					break;
				case 7:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					obj.requireCoin = source.ReadInt32 ();
					break;
				case 100:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					text = source.ReadString ();
					if (text != null)
						obj.key = text;
					break;
				// Unlisted fields are skipped whole.
				default:
					if (obj == null) {
						global::Data.Pack2 created = new global::Data.Pack2 ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					source.SkipField ();
					break;
			}
		// An empty message still produces a default Pack2.
		if (obj == null) {
			global::Data.Pack2 created = new global::Data.Pack2 ();
			ProtoBuf.ProtoReader.NoteObject (created, source);
			obj = created;
		}
		return obj;
	}
	/// <summary>
	/// Writes gameData as one sub-item under field 1, then every non-null entry of packs under
	/// field 2 and of packs2 under field 3, each as its own sub-item. Root has no key field.
	/// </summary>
	private static void Write(global::Data.Root obj, ProtoBuf.ProtoWriter dest) {
		if (obj.GetType () != typeof (global::Data.Root))
		ThrowUnexpectedSubtype (typeof (global::Data.Root), obj.GetType ());
		global::Data.GameData gameData = obj.gameData;
		if (gameData != null) {
			ProtoBuf.ProtoWriter.WriteFieldHeader (1, ProtoBuf.WireType.String, dest);
			ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem (gameData, dest);
			Write (gameData, dest);
			ProtoBuf.ProtoWriter.EndSubItem (token, dest);
		}
		global::Data.Pack2[] packs = obj.packs;
		// Null entries in packs are skipped, which shifts the indices of the entries after them on
		// read.
		if (packs != null)
			foreach (global::Data.Pack2 item in packs)
				if (item != null) {
					ProtoBuf.ProtoWriter.WriteFieldHeader (2, ProtoBuf.WireType.String, dest);
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem (item, dest);
					Write (item, dest);
					ProtoBuf.ProtoWriter.EndSubItem (token, dest);
				}
		global::Data.Pack2[] packs2 = obj.packs2;
		// packs2 uses the same format as packs and differs only in field number, so the two arrays
		// stay separate on read.
		if (packs2 != null)
			foreach (global::Data.Pack2 item2 in packs2)
				if (item2 != null) {
					ProtoBuf.ProtoWriter.WriteFieldHeader (3, ProtoBuf.WireType.String, dest);
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem (item2, dest);
					Write (item2, dest);
					ProtoBuf.ProtoWriter.EndSubItem (token, dest);
				}
	}
	/// <summary>
	/// Merges into obj; gameData is merged into the existing instance, while packs and packs2 are
	/// appended to.
	/// </summary>
	private static global::Data.Root Read(global::Data.Root obj, ProtoBuf.ProtoReader source) {
		int field;
		while ((field = source.ReadFieldHeader ()) > 0)
			switch (field) {
				case 1:
					if (obj == null) {
						global::Data.Root created = new global::Data.Root ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					// Unlike the array fields, gameData is merged: the existing instance is passed
					// to Read, so a second field 1 in the stream updates the same GameData and
					// changes only the fields present in the new sub-item.
					global::Data.GameData existing = obj.gameData;
					ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem (source);
					global::Data.GameData gameData = DataBuilder.Read (existing, source);
					ProtoBuf.ProtoReader.EndSubItem (token, source);
					// The assignment is still needed because Read creates a new GameData when
					// existing is null.
					obj.gameData = gameData;
					break;
				case 2:
					if (obj == null) {
						global::Data.Root created = new global::Data.Root ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					global::Data.Pack2[] packs = obj.packs;
					global::Data.Pack2[] newPacks;
					List<global::Data.Pack2> packList = new List<global::Data.Pack2> ();
					// packs is read like Pack2.levels: consecutive field-2 sub-items, each decoded
					// into a fresh Pack2.
					int packsField = source.FieldNumber;
					do {
						ProtoBuf.SubItemToken token2 = ProtoBuf.ProtoReader.StartSubItem (source);
						global::Data.Pack2 item = DataBuilder.Read ((global::Data.Pack2) null, source);
						ProtoBuf.ProtoReader.EndSubItem (token2, source);
						packList.Add (item);
					} while (source.TryReadFieldHeader (packsField));
					int packsSize;
					int packsOffset;
					if (packs == null)
						packsSize = (packsOffset = 0);
					else
						packsSize = (packsOffset = packs.Length);
					newPacks = new global::Data.Pack2[packsSize + packList.Count];
					if (packsOffset != 0)
						packs.CopyTo (newPacks, 0);
					packList.CopyTo (newPacks, packsOffset);
					// The existing packs come first and the new ones follow, in stream order.
					obj.packs = newPacks;
					break;
				case 3:
					if (obj == null) {
						global::Data.Root created = new global::Data.Root ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					global::Data.Pack2[] packs2 = obj.packs2;
					List<global::Data.Pack2> pack2List = new List<global::Data.Pack2> ();
					// Same loop as for packs, but collecting field-3 sub-items into packs2.
					int packs2Field = source.FieldNumber;
					do {
						ProtoBuf.SubItemToken token3 = ProtoBuf.ProtoReader.StartSubItem (source);
						global::Data.Pack2 item2 = DataBuilder.Read ((global::Data.Pack2) null, source);
						ProtoBuf.ProtoReader.EndSubItem (token3, source);
						pack2List.Add (item2);
					} while (source.TryReadFieldHeader (packs2Field));
					int packs2Size;
					int packs2Offset;
					if (packs2 == null)
						packs2Size = (packs2Offset = 0);
					else
						packs2Size = (packs2Offset = packs2.Length);
					// Example: packs2 holding 1 pack plus 2 read gives an array of 3 with the old
					// pack at index 0.
					global::Data.Pack2[] newPacks2 = new global::Data.Pack2[packs2Size + pack2List.Count];
					if (packs2Offset != 0)
						packs2.CopyTo (newPacks2, 0);
					pack2List.CopyTo (newPacks2, packs2Offset);
					obj.packs2 = newPacks2;
					break;
				// Unlisted fields, including any key field, are skipped for Root.
				default:
					if (obj == null) {
						global::Data.Root created = new global::Data.Root ();
						ProtoBuf.ProtoReader.NoteObject (created, source);
						obj = created;
					}
					source.SkipField ();
					break;
			}
		// A Root with no fields still comes back as a default instance.
		if (obj == null) {
			global::Data.Root created = new global::Data.Root ();
			ProtoBuf.ProtoReader.NoteObject (created, source);
			obj = created;
		}
		return obj;
	}

	/// <summary>
	/// Returns the type's index in knownTypes, or -1 from IndexOf for any type not listed,
	/// including subclasses of the four types.
	/// </summary>
	protected override int GetKeyImpl(Type type) {
		return Array.IndexOf<Type> (DataBuilder.knownTypes, type);
	}

	/// <summary>
	/// key is the index from GetKeyImpl, and each case casts value to the matching type, so the
	/// cases must mirror the knownTypes order. An unknown key writes nothing and returns without
	/// error.
	/// </summary>
	protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest) {
		switch (key) {
		case 0:
			Write ((global::Data.GameData) value, dest);
			return;
		case 1:
			Write ((global::Data.Level2) value, dest);
			return;
		case 2:
			Write ((global::Data.Pack2) value, dest);
			return;
		case 3:
			Write ((global::Data.Root) value, dest);
			return;
		default:
			return;
		}
	}
	/// <summary>
	/// Passes value on as the object to merge into, which may be null. For an unknown key it
	/// returns null without reading anything.
	/// </summary>
	protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source) {
		switch (key) {
		case 0:
			return DataBuilder.Read ((global::Data.GameData) value, source);
		case 1:
			return DataBuilder.Read ((global::Data.Level2) value, source);
		case 2:
			return DataBuilder.Read ((global::Data.Pack2) value, source);
		case 3:
			return DataBuilder.Read ((global::Data.Root) value, source);
		default:
			return null;
		}
	}
}
