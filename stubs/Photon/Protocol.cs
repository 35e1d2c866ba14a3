// Stand-in for Photon's wire protocol (PUN has no such class): tagged values over TCP, shared by the client stand-in and stubs/PhotonServer.
using System;
using System.Collections.Generic;
using System.IO;

namespace PhotonWire
{
    // Client operations, then server events. Every message is an object[] { (int)op, server time in ms, args... }.
    enum Op { Hello, JoinRandom, Create, Join, Rejoin, Leave, RoomProps, PlayerProps, RoomFlags,
        Welcome, Count, Joined, Failed, PlayerIn, PlayerActive, PlayerOut, Master, Left }

    static class Wire
    {
        // Tags: 0 null, 1 int, 2 float, 3 bool, 4 byte[], 5 string, 6 table, 7 array.
        public static void Write(BinaryWriter w, object v)
        {
            switch (v)
            {
                case null: w.Write((byte)0); break;
                case int i: w.Write((byte)1); w.Write(i); break;
                case float f: w.Write((byte)2); w.Write(f); break;
                case bool b: w.Write((byte)3); w.Write(b); break;
                case byte[] a: w.Write((byte)4); w.Write(a.Length); w.Write(a); break;
                case string s: w.Write((byte)5); w.Write(s); break;
                case Dictionary<object, object> d:
                    w.Write((byte)6); w.Write(d.Count);
                    foreach (var e in d) { Write(w, e.Key); Write(w, e.Value); }
                    break;
                case object[] l:
                    w.Write((byte)7); w.Write(l.Length);
                    foreach (object o in l) Write(w, o);
                    break;
                // Only null, int, float, bool, byte[], string, Dictionary<object, object> and
                // object[] can be sent; any other type throws here, while Photon's own
                // serialization also carries types such as long, short, double and Hashtable.
                default: throw new NotSupportedException("Photon stand-in cannot send a " + v.GetType().Name);
            }
        }

        public static object Read(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return null;
                case 1: return r.ReadInt32();
                case 2: return r.ReadSingle();
                case 3: return r.ReadBoolean();
                case 4: return r.ReadBytes(r.ReadInt32());
                case 5: return r.ReadString();
                case 6:
                    var d = new Dictionary<object, object>();
                    for (int n = r.ReadInt32(); n > 0; n--) { object k = Read(r); d[k] = Read(r); }
                    return d;
                case 7:
                    var l = new object[r.ReadInt32()];
                    for (int i = 0; i < l.Length; i++) l[i] = Read(r);
                    return l;
                default: throw new InvalidDataException("bad tag");
            }
        }

        public static byte[] Pack(Op op, int time, object[] args)
        {
            var msg = new object[args.Length + 2];
            msg[0] = (int)op;
            msg[1] = time;
            args.CopyTo(msg, 2);
            var m = new MemoryStream();
            Write(new BinaryWriter(m), msg);
            return m.ToArray();
        }

        public static void Merge(Dictionary<object, object> target, Dictionary<object, object> changes)
        {
            if (changes == null) return;
            foreach (var e in changes)
            {
                if (e.Value == null) target.Remove(e.Key);
                else target[e.Key] = e.Value;
            }
        }
    }
}
