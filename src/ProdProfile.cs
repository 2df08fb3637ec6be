/*
 * Keeps a product profile as a flat, ordered bank of typed values whose dotted paths, such as
 * Product(1).Part(2).Size, encode a tree of records and fields, with a case-insensitive hash from
 * path to list position for lookups. Values arrive from an OLE DB database file, from XML markup
 * in a file, a resource file or a web service reply, or from a binary profile file that only
 * overwrites values already present. LoadDatabase, LoadMarkup and LoadResource finish with
 * ResolveClone, which copies fields between records linked by a Clone field. Callers read and
 * write values by names relative to Root, which MarkupOut, MarkupDraw and ResolveClone temporarily
 * replace while they walk the tree. MarkupOut rebuilds the nesting from the prefix lengths stored
 * with each entry, and ProfileMake, ProfileOut and ProfileWrite produce the binary form that
 * ProfileIn reads back.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace Library
{
    public class ProdProfile
    {
        /// <summary>
        /// Entries in insertion order. h_bank stores positions in this list, so any removal must be
        /// followed by Hash, as DropRecord, DropEntry and GetAll do.
        /// </summary>
        public ArrayList l_bank;
        /// <summary>
        /// Maps each upper-cased path to its index in l_bank. Add records l_bank.Count before
        /// appending, so the stored value equals the new item's position.
        /// </summary>
        private Hashtable h_bank;
        /// <summary>
        /// Prefix joined with the delimiter to the relative names passed to most accessors, to
        /// ListRecord, ListEntry, DropRecord and ProfileOut. When it is empty, names are full
        /// paths.
        /// </summary>
        public string Root;
        /// <summary>
        /// Holds data outside the record tree: Global markup elements, and database rows whose Root
        /// is !Global, stored as arrays per table name.
        /// </summary>
        public Packet Global;
        public object Tag;

        public ProdProfile()
        {
            l_bank = new ArrayList();
            h_bank = new Hashtable();
            Root = String.Empty;
            Global = new Packet();
            Tag = null;
        }
        /// <summary>
        /// ResolveClone skips HLen + 1 characters to reach a field name, so it relies on this being
        /// one character long.
        /// </summary>
        public string Delimeter { get { return "."; } }
        public string IndexOpen { get { return "("; } }
        public string IndexClose { get { return ")"; } }

        /// <summary>
        /// Fallback asked by TestProdIndex when no top-level Index field matches. With several
        /// handlers, only the last one's result counts, as for any multicast delegate.
        /// </summary>
        private EventProfileLoadProdIndex loadProdIndex;
        public event EventProfileLoadProdIndex LoadProdIndex
        {
            add { loadProdIndex += value; }
            remove { loadProdIndex -= value; }
        }
        /// <summary>
        /// One value in the bank. For Product(1).Part(2).Size, RLen is 10 (the parent record
        /// Product(1)), HLen is 18 (the owning record Product(1).Part(2)) and PLen is 23 (the whole
        /// path). Fields of top-level records have RLen 0.
        /// </summary>
        public class ProdProfileEntry
        {
            public int RLen;
            public int HLen;
            public int PLen;
            public String Path;
            /// <summary>
            /// Name of the .NET type that Set converts the value to. An empty or unlisted name
            /// stores a string.
            /// </summary>
            public String Type;
            public object Data;
            /// <summary>
            /// Jet column definition such as TEXT(n), LONG or BIT, filled by GetAll from a database
            /// column. Other sources leave it empty or copy it from another profile.
            /// </summary>
            public String Schema;
            public ProdProfileEntry()
            {
                RLen = 0;
                HLen = 0;
                PLen = 0;
                Path = String.Empty;
                Type = String.Empty;
                Data = null;
                Schema = String.Empty;
            }
            /// <summary>
            /// Type is assigned before Set, so the copied value is converted to that type.
            /// </summary>
            public ProdProfileEntry(ProdProfileEntry e)
            {
                RLen = e.RLen;
                HLen = e.HLen;
                PLen = e.PLen;
                Path = e.Path;
                Type = e.Type;
                Set(e.Data);
                Schema = e.Schema;
            }
            /// <summary>
            /// DBNull and null both store null. Any other value is converted with MyConvert to the
            /// current Type, so Type must be set first. A Type outside the listed names, including
            /// an empty one, falls to the string branch.
            /// </summary>
            public void Set(object d)
            {
                if (d is DBNull)
                    d = null;
                if (d == null)
                {
                    Data = null;
                    return;
                }
                switch (Type)
                {
                    case ("String"): Data = MyConvert.ToString(d); break;
                    case ("Int64"): Data = MyConvert.ToInt64(d); break;
                    case ("Int32"): Data = MyConvert.ToInt32(d); break;
                    case ("Int16"): Data = MyConvert.ToInt16(d); break;
                    case ("Decimal"): Data = MyConvert.ToDecimal(d); break;
                    case ("Double"): Data = MyConvert.ToDouble(d); break;
                    case ("Single"): Data = MyConvert.ToSingle(d); break;
                    case ("Boolean"): Data = MyConvert.ToBoolean(d); break;
                    case ("DateTime"): Data = MyConvert.ToDateTime(d); break;
                    default: Data = MyConvert.ToString(d); break;
                }
            }
        }
        /// <summary>
        /// File header written by ProfileMake and checked by ProfileIn before any record is read.
        /// </summary>
        protected class ProdProfileHead : FileHead
        {
            public ProdProfileHead()
                : base("Profile", 1, 0)
            {
            }
        }
        /// <summary>
        /// Appends without checking for an existing path. Callers look the path up with Find first,
        /// except Import when this bank starts empty.
        /// </summary>
        private void Add(ProdProfileEntry e)
        {
            h_bank[e.Path.ToUpper()] = l_bank.Count;
            l_bank.Add(e);
        }
        /// <summary>
        /// Case-insensitive lookup. Returns the l_bank position, or -1 when the path is unknown.
        /// </summary>
        private int Find(String path)
        {
            Object hb = h_bank[path.ToUpper()];
            if (hb == null)
                hb = -1;
            return (int)hb;
        }
        /// <summary>
        /// Rebuilds h_bank from scratch so its positions match l_bank again after entries were
        /// removed or the list was replaced.
        /// </summary>
        private void Hash()
        {
            h_bank.Clear();
            int l = l_bank.Count;
            for (int i = 0; i < l; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)l_bank[i];
                h_bank[e.Path.ToUpper()] = i;
            }
        }
        /// <summary>
        /// Empties the values, the lookup, Global and Root. The LoadProdIndex handlers stay
        /// attached.
        /// </summary>
        public void Reset()
        {
            Global.Reset();
            l_bank.Clear();
            h_bank.Clear();
            Root = String.Empty;
        }
        /// <summary>
        /// Merges with replace set, so a path present in both profiles takes p's type, value and
        /// schema.
        /// </summary>
        public void Import(ProdProfile p)
        {
            Import(p, true);
        }
        /// <summary>
        /// Global is merged first. When this bank is empty, every entry of p is copied without
        /// lookups. Otherwise each path of p is added if missing. When the path exists and replace
        /// is true, its type, value and schema overwrite the existing entry, which keeps its place
        /// and its stored lengths.
        /// </summary>
        public void Import(ProdProfile p, bool replace)
        {
            Global.Import(p.Global, replace);

            if (l_bank.Count == 0)
            {
                int l = p.l_bank.Count;
                for (int i = 0; i < l; i++)
                    Add(new ProdProfileEntry((ProdProfileEntry)p.l_bank[i]));
                return;
            }
            int n = p.l_bank.Count;
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)p.l_bank[i];
                int k = Find(e.Path);
                if (k == -1)
                {
                    ProdProfileEntry n1 = new ProdProfileEntry(e);
                    Add(n1);
                }
                else
                {
                    if (replace)
                    {
                        ProdProfileEntry n1 = (ProdProfileEntry)l_bank[k];
                        // Type goes in before Set so the incoming value is converted to the
                        // incoming type.
                        n1.Type = e.Type;
                        n1.Set(e.Data);
                        n1.Schema = e.Schema;
                    }
                }
            }
        }

        public void ImportRecord(String Path, ProdProfile p)
        {
            ImportRecord(Path, p, true);
        }
        /// <summary>
        /// Copies from p every entry lying inside p.Root joined with Path, nested records included,
        /// keeping full paths. Example: p.Root Product(1) and Path Part(2) give the prefix
        /// Product(1).Part(2). which matches Product(1).Part(2).Size. When both are empty, every
        /// entry matches. Throws when nothing matches.
        /// </summary>
        public void ImportRecord(String Path, ProdProfile p, bool replace)
        {
            // Uses p's Root, not this profile's.
            String s1 = p.Root;
            if (s1.Length != 0 && Path.Length != 0)
                s1 += Delimeter;
            s1 += Path;

            String s2 = s1;
            // The trailing delimiter limits matches to entries inside the record, not any path
            // that merely begins with the same text.
            if (s2.Length != 0)
                s2 += Delimeter;
            int l = s2.Length;
            bool notFound = true;

            int n = p.l_bank.Count;
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)p.l_bank[i];
                // Requiring a longer path excludes an entry equal to the prefix itself and keeps
                // Substring within range.
                if (l < e.PLen)
                    if (String.Compare(e.Path.Substring(0, l), s2, true) == 0)
                    {
                        notFound = false;

                        int k = Find(e.Path);
                        if (k == -1)
                        {
                            ProdProfileEntry n1 = new ProdProfileEntry(e);
                            Add(n1);
                        }
                        else
                        {
                            if (replace)
                            {
                                ProdProfileEntry n1 = (ProdProfileEntry)l_bank[k];
                                n1.Type = e.Type;
                                n1.Set(e.Data);
                                n1.Schema = e.Schema;
                            }
                        }
                    }
            }
            if (notFound)
                throw new Exception("Library.ProdProfile - Path \"" + s1 + "\" not found");
        }

        public void ImportItem(object data, String type, String path)
        {
            ImportItem(data, type, path, true);
        }
        /// <summary>
        /// Adds one value at a full path (Root is not applied). When the path exists and replace is
        /// true, it resets the type and value instead; the existing entry keeps its Schema and
        /// lengths.
        /// </summary>
        public void ImportItem(object data, String type, String path, bool replace)
        {
            // An empty type is taken from the runtime type of data. Types KnownType does not list
            // leave it empty, and Set then stores a string.
            if (type.Length == 0)
                type = KnownType(data);

            int rl = path.Length;

            // Lengths come from the last two delimiters. For Product(1).Name, rl is 15 and hl is
            // 10. pl is 0, because Product(1) has no delimiter and the -1 is clamped. rl and pl
            // are stored as PLen and RLen respectively.
            int hl = Math.Max(0, path.Substring(0, rl).LastIndexOf(Delimeter));
            int pl = Math.Max(0, path.Substring(0, hl).LastIndexOf(Delimeter));

            int k = Find(path);
            if (k == -1)
            {
                ProdProfileEntry n = new ProdProfileEntry();
                n.RLen = pl;
                n.HLen = hl;
                n.PLen = rl;
                n.Path = path;
                n.Type = type;
                n.Set(data);

                Add(n);
            }
            else
            {
                if (replace)
                {
                    ProdProfileEntry n = (ProdProfileEntry)l_bank[k];
                    n.Type = type;
                    n.Set(data);
                }
            }
        }

        /// <summary>
        /// Loads the tables of a database file, then resolves Clone links. A missing file throws
        /// before anything changes.
        /// </summary>
        public void LoadDatabase(String fname)
        {
            if (File.Exists(fname))
                DoDatabase(fname);
            else throw new Exception("Library.ProdProfile - File \"" + fname + "\" not found");
            ResolveClone();
        }
        /// <summary>
        /// Reads the file as text, merges its Product and Global elements, then resolves Clone
        /// links.
        /// </summary>
        public void LoadMarkup(String fname, String root)
        {
            if (File.Exists(fname))
                MarkupIn(TextFile.Read(fname), root);
            else throw new Exception("Library.ProdProfile - File \"" + fname + "\" not found");
            ResolveClone();
        }

        protected class MarkupState
        {
            public String root;
            public bool open;
            public String path;
            public MarkupState(String r)
            {
                root = r;
                open = false;
                path = String.Empty;
            }
        }

        /// <summary>
        /// Merges every resource whose upper-cased name starts with an underscore and ends in .XML.
        /// Each one is loaded through ResLoad by the file name, a bar and that upper-cased name.
        /// Clone links are resolved once, after all of them.
        /// </summary>
        public void LoadResource(String rname)
        {
            if (File.Exists(rname))
            {
                ResFile f = new ResFile();
                ResFileDir rd = f.GetDir(rname);
                if (rd.Directory.Count > 0)
                {
                    ResLoad l = new ResLoad();
                    foreach (ResFileDirEntry rde in rd.Directory)
                    {
                        String uc = rde.Name.ToUpper();
                        if (uc.StartsWith("_") && uc.EndsWith(".XML"))
                            MarkupIn(l.LoadString(rname + "|" + uc), "Profile");
                    }
                }
            }
            else throw new Exception("Library.ProdProfile - File \"" + rname + "\" not found");
            ResolveClone();
        }
        
        /// <summary>
        /// When owner is given, the currently active Windows Forms form, not owner itself, becomes
        /// the parent for the service call. A null owner passes null.
        /// </summary>
        public void LoadService(Window owner, ProxySetup proxy_setup, String the_url, int the_timeout, String the_gate, String the_key)
        {
            Form o = null;
            if (owner != null)
                o = Form.ActiveForm;
            LoadService(o, proxy_setup, the_url, the_timeout, the_gate, the_key);
        }
        /// <summary>
        /// Requests the product profile from a web service: gate, the Product service and the
        /// GetProductAll command, with no parameters. The request is collapsed first, so the MD5
        /// hash of the text plus the_key, sent Base64-encoded alongside it, covers exactly the text
        /// that is sent. Any failure is rethrown with the class prefix, keeping only the message.
        /// Clone links are not resolved here.
        /// </summary>
        public void LoadService(Form owner, ProxySetup proxy_setup, String the_url, int the_timeout, String the_gate, String the_key)
        {
            try
            {
                String type = "Product";
                String name = "GetProductAll";

                String data = "<Data>\r\n" +
                    "\t" + "<Gate Data=\"" + the_gate + "\" />\r\n" +
                    "\t" + "<Service Data=\"" + type + "\" />\r\n" +
                    "\t" + "<Command Data=\"" + name + "\" />\r\n" +
                    "\t" + "<Parameter>" + "\r\n" +
                    "\t" + "</Parameter>" + "\r\n" +
                    "</Data>\r\n";
                data = MyXMLText.Collapse(data);

                String chain = Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(new UTF8Encoding().GetBytes(data + the_key)));

                XmlDocument d = new XmlDocument();
                ManagerObj m = proxy_setup.GetManager();
                m.Parent = owner;
                m.Url = the_url;
                m.Timeout = the_timeout;
                d.LoadXml(m.Service(data, chain));
                // A reply carrying an Error element throws its Data attribute. Otherwise the
                // Profile element is merged through MarkupIn.
                if (d["Data"]["Error"] != null)
                    throw new Exception(d["Data"]["Error"].GetAttribute("Data"));
                MarkupIn(d["Data"]["Profile"].OuterXml, "Profile");
            }
            catch (Exception e)
            {
                throw new Exception("Library.ProdProfile - " + e.Message);
            }
        }

        /// <summary>
        /// Writes all top-level records.
        /// </summary>
        public String MarkupOut(bool has_type)
        {
            return MarkupOut(has_type, null);
        }
        /// <summary>
        /// Produces markup for Global and for the records in list, or for all top-level records
        /// when list is null. Two lookups come first: h_record maps a parent path to the tab-joined
        /// names of its child records, and h_entry maps a record path to the tab-joined names of
        /// its fields. For Product(1).Part(2).Size, h_record under Product(1) gains Part(2), and
        /// h_entry under Product(1).Part(2) gains Size. The result has no enclosing element.
        /// </summary>
        public String MarkupOut(bool has_type, String[] list)
        {
            String output = String.Empty;
            if (Global.IsEmpty == false)
                output += "<Global>\r\n" + Global.MarkupOut(false) + "</Global>\r\n";

            Hashtable h_record = new Hashtable();
            Hashtable h_entry = new Hashtable();
            int n = l_bank.Count;
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)l_bank[i];

                // hp is the parent record path and hr the owning record path. Both are
                // case-sensitive keys here, unlike h_bank.
                String hp = e.Path.Substring(0, e.RLen);
                String hr = e.Path.Substring(0, e.HLen);
                
                // Skips the delimiter after the parent, except for top-level records, whose RLen
                // is 0.
                int rpl = e.RLen + (e.RLen > 0 ? Delimeter.Length : 0);
                String rn = e.Path.Substring(rpl, e.HLen - rpl);
                String se = MyConvert.ToString(h_record[hp]);
                // Tabs on both sides make the search match whole names only, so each child record
                // is listed once, however many fields it has.
                if (("\t" + se + "\t").IndexOf("\t" + rn + "\t") == -1)
                    h_record[hp] = se + (se.Length > 0 ? "\t" : String.Empty) + rn;

                int hpl = e.HLen + Delimeter.Length;
                String pn = e.Path.Substring(hpl);
                String fe = MyConvert.ToString(h_entry[hr]);
                h_entry[hr] = fe + (fe.Length > 0 ? "\t" : String.Empty) + pn;
            }

            // Root is switched to each top-level record name so that MarkupDraw and its GetString
            // and GetType calls work relative to it, then restored. Names given in list must match
            // the stored case, since h_record and h_entry are case-sensitive.
            String save_root = Root;
            Root = String.Empty;
            if (list == null)
                list = ListRecord(String.Empty);
            n = list.GetLength(0);
            for (int i = 0; i < n; i++)
            {
                Root = list[i];
                output += MarkupDraw(h_record, h_entry, has_type, 1);
            }
            Root = save_root;

            return output;
        }
        /// <summary>
        /// Parses the XML and walks the document element's children. Global elements go to Global.
        /// Product elements, matched ignoring case, become records named Product(index) from their
        /// Index attribute, or Product() without one. Other elements are ignored. Elements with the
        /// same index merge into one record, and later values replace earlier ones.
        /// </summary>
        public void MarkupIn(String text, String root)
        {
            XmlDocument d = new XmlDocument();
            d.LoadXml(text);

            XmlNodeList l = d.DocumentElement.ChildNodes;
            int n = l.Count;
            for (int i = 0; i < n; i++)
                if (l[i].NodeType == XmlNodeType.Element)
                {
                    XmlElement e = (XmlElement)l[i];
                    if (String.Compare(e.Name, "Global", true) == 0)
                        Global.MarkupIn(e.OuterXml, "Global");
                    if (String.Compare(e.Name, "Product", true) == 0)
                    {
                        String index = e.HasAttribute("Index") ? e.GetAttribute("Index") : String.Empty;
                        MarkupElement(e, String.Empty, "Product" + IndexOpen + index + IndexClose);
                    }
                }
        }
        /// <summary>
        /// Walks one record element. A child with any child nodes, text included, is a nested
        /// record whose path adds its name and Index attribute. A child without children is a
        /// field: its Type attribute, or else the type AutoType.Test guesses from the Data text,
        /// decides how the text is converted. A field without Data stores null. root is the parent
        /// record path and item this record's path, which give RLen and HLen directly.
        /// </summary>
        private void MarkupElement(XmlElement e_record, String root, String item)
        {
            XmlNodeList l = e_record.ChildNodes;
            int n = l.Count;
            for (int i = 0; i < n; i++)
                if (l[i].NodeType == XmlNodeType.Element)
                {
                    XmlElement e_entry = (XmlElement)l[i];
                    if (e_entry.HasChildNodes)
                    {
                        String index = e_entry.HasAttribute("Index") ? e_entry.GetAttribute("Index") : String.Empty;
                        MarkupElement(e_entry, item, item + Delimeter + e_entry.Name + IndexOpen + index + IndexClose);
                    }
                    else
                    {
                        int rl = root.Length;
                        int hl = item.Length;
                        String path = item + Delimeter + e_entry.Name;
                        String type = e_entry.HasAttribute("Type") ? e_entry.GetAttribute("Type") : String.Empty;
                        object data = null;
                        if (e_entry.HasAttribute("Data"))
                        {
                            String text = e_entry.GetAttribute("Data");
                            if (type.Length == 0)
                                type = AutoType.Test(text);
                            data = AutoType.Data(text, type);
                        }

                        int k = Find(path);
                        if (k == -1)
                        {
                            ProdProfileEntry n1 = new ProdProfileEntry();
                            n1.RLen = rl;
                            n1.HLen = hl;
                            n1.PLen = path.Length;
                            n1.Path = path;
                            n1.Type = type;
                            // Data is assigned directly, not through Set, so it stays as
                            // AutoType.Data produced it.
                            n1.Data = data;
                            Add(n1);
                        }
                        else
                        {
                            // An existing entry keeps its lengths and Schema; only type and value
                            // change.
                            ProdProfileEntry n1 = (ProdProfileEntry)l_bank[k];
                            n1.Type = type;
                            n1.Data = data;
                        }
                    }
                }
        }
        /// <summary>
        /// Writes the record named by Root and, recursively, its child records, each one tab
        /// deeper. The tag is the last path segment without its index: Root Product(1).Part(2)
        /// gives Part, and Product(1) gives Product because LastIndexOf returns -1 there. Root
        /// changes for each child and is restored before the closing tag.
        /// </summary>
        private String MarkupDraw(Hashtable h_record, Hashtable h_entry, bool has_type, int indent)
        {
            String output = String.Empty;

            String save_root = Root;
            int i2 = save_root.LastIndexOf(Delimeter);
            int i3 = save_root.LastIndexOf(IndexOpen);
            String root = save_root.Substring(i2 + 1, i3 - i2 - 1);

            // The Index attribute comes from the record's Index field, not from the text inside
            // the parentheses of Root.
            String item_index = GetString("Index");
            if (item_index.Length == 0)
                output +=
                    new String('\t', indent) + "<" + root + ">" + "\r\n";
            else
                output +=
                    new String('\t', indent) + "<" + root +
                        " Index=\"" + item_index + "\">" + "\r\n";

            String entry_list = MyConvert.ToString(h_entry[Root]);
            String[] entry_array = entry_list.Length > 0 ? entry_list.Split('\t') : new String[0];
            int k = entry_array.GetLength(0);
            for (int i = 0; i < k; i++)
            {
                String type = GetType(entry_array[i]);
                // A missing type is written as String.
                if (type.Length == 0)
                    type = "String";
                object data = GetData(entry_array[i]);
                if (data == null)
                {
                    // A null value is written without Data. Type is kept when has_type is set or
                    // when the type is not String.
                    if (has_type || type != "String")
                        output +=
                            new String('\t', indent + 1) + "<" + entry_array[i] + " Type=\"" + type + "\"/>" + "\r\n";
                    else
                        output +=
                            new String('\t', indent + 1) + "<" + entry_array[i] + "/>" + "\r\n";
                }
                else
                {
                    String text = MyConvert.ToString(data);
                    text = MyXMLEscape.Out(text);
                    // && binds tighter than ||. Without has_type, only a String whose escaped text
                    // AutoType.Test classifies as another type gets an explicit Type, so
                    // MarkupElement, which guesses with AutoType.Test when Type is absent, reads
                    // it back as String. Other types are written without Type and depend on that
                    // guess.
                    if (has_type || type == "String" && AutoType.Test(text) != "String")
                        output +=
                            new String('\t', indent + 1) + "<" + entry_array[i] +
                                " Type=\"" + type + "\"" +
                                " Data=\"" + text + "\"/>" + "\r\n";
                    else
                        output +=
                            new String('\t', indent + 1) + "<" + entry_array[i] +
                                " Data=\"" + text + "\"/>" + "\r\n";
                }
            }

            String record_list = MyConvert.ToString(h_record[Root]);
            String[] record_array = record_list.Length > 0 ? record_list.Split('\t') : new String[0];
            k = record_array.GetLength(0);
            for (int i = 0; i < k; i++)
            {
                Root = save_root + Delimeter + record_array[i];
                output += MarkupDraw(h_record, h_entry, has_type, indent + 1);
            }
            Root = save_root;

            output +=
                new String('\t', indent) + "</" + root + ">" + "\r\n";

            return output;
        }

        /// <summary>
        /// Reads the whole file into memory and overlays its values. A missing or empty file
        /// changes nothing and does not throw.
        /// </summary>
        public void ProfileIn(String fname)
        {
            if (File.Exists(fname))
            {
                FileStream f = new FileStream(fname, FileMode.Open, FileAccess.Read);
                int l = (int)f.Length;
                if (l > 0)
                {
                    byte[] b_file = new byte[l];
                    f.Read(b_file, 0, l);
                    ProfileIn(b_file);
                }
                f.Close();
            }
        }
        /// <summary>
        /// After the header check, reads pairs of a 16-bit length and a string: path first, then
        /// value. Only paths already in the bank are updated, and Set converts each value to the
        /// entry's Type. Unknown paths are skipped, so the records must be loaded beforehand. A
        /// zero data length passes the empty string to Set.
        /// </summary>
        public void ProfileIn(byte[] file)
        {
            int i = 0;
            new ProdProfileHead().Test(file, ref i);
            while (i < file.Length)
            {
                int pn = ByteStream.GetInt16(file, ref i);
                String path = ByteStream.GetString(file, ref i, pn);

                int dl = ByteStream.GetInt16(file, ref i);
                String data = String.Empty;
                if (dl > 0)
                    data = ByteStream.GetString(file, ref i, dl);

                int k = Find(path);
                if (k != -1)
                {
                    ProdProfileEntry e = (ProdProfileEntry)l_bank[k];
                    e.Set(data);
                }
            }
        }

        /// <summary>
        /// Writes the direct fields of the record Root joined with Path, without nested records,
        /// since only entries whose HLen equals the record path's length match. Root, Index and
        /// Profile fields are skipped, and null values are written as empty text. Throws only when
        /// the record has no fields at all, not when every match was skipped. The stream should
        /// come from ProfileMake so the header precedes the records.
        /// </summary>
        public void ProfileOut(FileStream f, String Path)
        {
            String s1 = Root;
            if (s1.Length != 0 && Path.Length != 0)
                s1 += Delimeter;
            s1 += Path;
            int l = s1.Length;

            bool notFound = true;

            int n = l_bank.Count;
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)l_bank[i];
                if (l == e.HLen &&
                    String.Compare(e.Path.Substring(0, l), s1, true) == 0)
                {
                    notFound = false;
                    String u = e.Path.ToUpper();
                    // Upper-casing makes the suffix test ignore case.
                    if (!u.EndsWith(".ROOT") && !u.EndsWith(".INDEX") && !u.EndsWith(".PROFILE"))
                    {
                        String p = e.Path;
                        String d = String.Empty;
                        if (e.Data != null)
                            d = MyConvert.ToString(e.Data);
                        ProfileWrite(f, p, d);
                    }
                }
            }
            if (notFound)
                throw new Exception("Library.ProdProfile - Path \"" + s1 + "\" not found");
        }
        /// <summary>
        /// Creates or truncates the file and writes the header. The caller then writes records with
        /// ProfileOut or ProfileWrite and closes the stream.
        /// </summary>
        public FileStream ProfileMake(String fname)
        {
            FileStream f = new FileStream(fname, FileMode.Create, FileAccess.Write);
            new ProdProfileHead().Write(f);
            return f;
        }
        /// <summary>
        /// Writes one record in the layout ProfileIn reads: a 16-bit length from
        /// ByteStream.Measure, followed by the string, for the path and then the data. An empty
        /// string writes only its zero length.
        /// </summary>
        public void ProfileWrite(FileStream f, String path, String data)
        {
            int pn = ByteStream.Measure(path);
            ByteStream.PutInt16(f, (short)pn);
            if (pn > 0)
                ByteStream.PutString(f, pn, path);

            int dl = ByteStream.Measure(data);
            ByteStream.PutInt16(f, (short)dl);
            if (dl > 0)
                ByteStream.PutString(f, dl, data);
        }

        /// <summary>
        /// Looks for a top-level record whose Index field equals Index, ignoring case, and stops at
        /// the first match. Without a match, the LoadProdIndex handlers, if any, decide the result.
        /// </summary>
        public bool TestProdIndex(String Index)
        {
            Boolean tf = false;

            int n = l_bank.Count;
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)l_bank[i];
                // RLen 0 limits the search to fields of top-level records.
                if (e.RLen == 0)
                {
                    String up = e.Path.ToUpper();
                    if (up.EndsWith(".INDEX") &&
                        String.Compare(MyConvert.ToString(e.Data), Index, true) == 0)
                    {
                        tf = true;
                        break;
                    }
                }
            }
            if ((!tf) && (loadProdIndex != null))
            {
                if (loadProdIndex(Index) == true)
                    tf = true;
            }
            return tf;
        }

        /// <summary>
        /// True when the name, joined to Root, is in the bank. A missing name returns false instead
        /// of throwing.
        /// </summary>
        public bool Exists(String Name)
        {
            Boolean tf = false;

            String s1 = Root;
            if (s1.Length != 0 && Name.Length != 0)
                s1 += Delimeter;
            s1 += Name;

            int k = Find(s1);
            if (k == -1)
                tf = true;

            return !tf;
        }
        /// <summary>
        /// Throws when the name is unknown; GetSchema and GetData do the same.
        /// </summary>
        public String GetType(String Name)
        {
            String s1 = Root;
            if (s1.Length != 0 && Name.Length != 0)
                s1 += Delimeter;
            s1 += Name;

            int k = Find(s1);
            if (k == -1)
                throw new Exception("Library.ProdProfile - Name \"" + s1 + "\" not found");
            ProdProfileEntry e = (ProdProfileEntry)l_bank[k];

            return e.Type;
        }
        public String GetSchema(String Name)
        {
            String s1 = Root;
            if (s1.Length != 0 && Name.Length != 0)
                s1 += Delimeter;
            s1 += Name;

            int k = Find(s1);
            if (k == -1)
                throw new Exception("Library.ProdProfile - Name \"" + s1 + "\" not found");
            ProdProfileEntry e = (ProdProfileEntry)l_bank[k];

            return e.Schema;
        }
        public object GetData(String Name)
        {
            String s1 = Root;
            if (s1.Length != 0 && Name.Length != 0)
                s1 += Delimeter;
            s1 += Name;

            int k = Find(s1);
            if (k == -1)
                throw new Exception("Library.ProdProfile - Name \"" + s1 + "\" not found");
            ProdProfileEntry e = (ProdProfileEntry)l_bank[k];

            return e.Data;
        }
        /// <summary>
        /// Swallows any failure, so a missing name yields null, and the typed getters below return
        /// whatever MyConvert makes of null.
        /// </summary>
        private object GetDataSafe(String Name)
        {
            object d = null;
            try
            {
                d = GetData(Name);
            }
            catch
            {
            }
            return d;
        }
        public String GetString(String Name)
        {
            return MyConvert.ToString(GetDataSafe(Name));
        }
        public Int16 GetInt16(String Name)
        {
            return MyConvert.ToInt16(GetDataSafe(Name));
        }
        public Int32 GetInt32(String Name)
        {
            return MyConvert.ToInt32(GetDataSafe(Name));
        }
        public Int64 GetInt64(String Name)
        {
            return MyConvert.ToInt64(GetDataSafe(Name));
        }
        public Single GetSingle(String Name)
        {
            return MyConvert.ToSingle(GetDataSafe(Name));
        }
        public Double GetDouble(String Name)
        {
            return MyConvert.ToDouble(GetDataSafe(Name));
        }
        public Decimal GetDecimal(String Name)
        {
            return MyConvert.ToDecimal(GetDataSafe(Name));
        }
        public Boolean GetBoolean(String Name)
        {
            return MyConvert.ToBoolean(GetDataSafe(Name));
        }
        public DateTime GetDateTime(String Name)
        {
            return MyConvert.ToDateTime(GetDataSafe(Name));
        }

        /// <summary>
        /// Only changes existing entries, converting Data to the entry's Type; unknown names throw.
        /// The indexer setter goes through here too, so it cannot add entries.
        /// </summary>
        public void SetData(String Name, object Data)
        {
            String s1 = Root;
            if (s1.Length != 0 && Name.Length != 0)
                s1 += Delimeter;
            s1 += Name;

            int k = Find(s1);
            if (k == -1)
                throw new Exception("Library.ProdProfile - Name \"" + s1 + "\" not found");
            ProdProfileEntry e = (ProdProfileEntry)l_bank[k];

            e.Set(Data);
        }

        /// <summary>
        /// Guesses the type from the text with AutoType.Test and converts it with AutoType.Data
        /// before adding.
        /// </summary>
        public void AddData(String Name, String Text)
        {
            String type = AutoType.Test(Text);
            object Data = AutoType.Data(Text, type);
            AddData(Name, Data, type);
        }
        /// <summary>
        /// Adds a new entry under Root; a duplicate path throws. With Root Product(1) and Name
        /// Part(2).Size, the path Product(1).Part(2).Size gets PLen 23, HLen 18 and RLen 10 from
        /// its last two delimiters. An empty Type is taken from the runtime type of Data.
        /// </summary>
        public void AddData(String Name, object Data, String Type)
        {
            if (Type.Length == 0)
                Type = KnownType(Data);

            String s1 = Root;
            if (s1.Length != 0 && Name.Length != 0)
                s1 += Delimeter;
            s1 += Name;

            int k = Find(s1);
            if (k == -1)
            {
                ProdProfileEntry e = new ProdProfileEntry();
                e.PLen = s1.Length;
                e.HLen = Math.Max(0, s1.Substring(0, e.PLen).LastIndexOf(Delimeter));
                e.RLen = Math.Max(0, s1.Substring(0, e.HLen).LastIndexOf(Delimeter));
                e.Path = s1;
                e.Type = Type;
                e.Set(Data);
                Add(e);
            }
            else
            {
                throw new Exception("Library.ProdProfile - Duplicate name \"" + s1 + "\"");
            }
        }

        public object this[String name]
        {
            get { return GetData(name); }
            set { SetData(name, value); }
        }

        /// <summary>
        /// Returns the distinct names of records directly below Root joined with Path, in
        /// first-seen order; when both are empty, the top-level records. For Product(1), the entry
        /// Product(1).Part(2).Size has RLen 10, so the text from position 11 to the next delimiter,
        /// Part(2), is listed. No match returns an empty array.
        /// </summary>
        public String[] ListRecord(String Path)
        {
            String s1 = Root;
            if (s1.Length != 0 && Path.Length != 0)
                s1 += Delimeter;
            s1 += Path;
            int l = s1.Length;

            int ll = l;
            if (ll != 0)
                ll += Delimeter.Length;
            bool notFound = true;
            if (l == 0)
                notFound = false;

            // The leading tab lets the whole-name search match the first name too. Trim later
            // removes the outer tabs before splitting.
            String list = "\t";
            int n = l_bank.Count;
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)l_bank[i];
                if (l == e.RLen &&
                    String.Compare(e.Path.Substring(0, l), s1, true) == 0)
                {
                    notFound = false;
                    String rn = e.Path.Substring(ll, e.Path.IndexOf(Delimeter, ll) - ll);
                    if (list.IndexOf("\t" + rn + "\t") == -1)
                        list += rn + "\t";
                }
            }
            String[] n1 = new String[0];
            list = list.Trim();
            if (list.Length != 0)
                n1 = list.Split('\t');
            return n1;
        }
        /// <summary>
        /// Returns the field names of the record Root joined with Path, without their record
        /// prefix. Throws when the record has none, unless the path is empty; then entries with
        /// HLen 0 are listed whole.
        /// </summary>
        public String[] ListEntry(String Path)
        {
            String s1 = Root;
            if (s1.Length != 0 && Path.Length != 0)
                s1 += Delimeter;
            s1 += Path;
            int l = s1.Length;

            int ll = l;
            if (ll != 0)
                ll += Delimeter.Length;
            bool notFound = true;
            if (l == 0)
                notFound = false;

            String list = "\t";
            int n = l_bank.Count;
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)l_bank[i];
                if (l == e.HLen &&
                    String.Compare(e.Path.Substring(0, l), s1, true) == 0)
                {
                    notFound = false;
                    String pn = e.Path.Substring(ll, e.Path.Length - ll);
                    list += pn + "\t";
                }
            }
            if (notFound)
                throw new Exception("Library.ProdProfile - Path \"" + s1 + "\" not found");
            String[] n1 = new String[0];
            list = list.Trim();
            if (list.Length != 0)
                n1 = list.Split('\t');
            return n1;
        }

        /// <summary>
        /// Removes every entry inside the record Root joined with Path, nested records included.
        /// The kept entries go into a new list that replaces l_bank only after the not-found check,
        /// so a failed drop leaves the bank as it was. Hash then renumbers the lookup. An empty
        /// path removes every entry with a non-empty path.
        /// </summary>
        public void DropRecord(String Path)
        {
            String s1 = Root;
            if (s1.Length != 0 && Path.Length != 0)
                s1 += Delimeter;
            s1 += Path;

            String s2 = s1;
            if (s2.Length != 0)
                s2 += Delimeter;
            int l2 = s2.Length;
            bool notFound = true;

            int n = l_bank.Count;
            ArrayList a = new ArrayList();
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)l_bank[i];
                if (l2 < e.PLen &&
                    String.Compare(e.Path.Substring(0, l2), s2, true) == 0)
                    notFound = false;
                else 
                    a.Add(e);
            }
            if (notFound)
                throw new Exception("Library.ProdProfile - Path \"" + s1 + "\" not found");
            l_bank = a;
            Hash();
        }
        /// <summary>
        /// Removal shifts later positions, so the lookup is rebuilt.
        /// </summary>
        public void DropEntry(String Name)
        {
            String s1 = Root;
            if (s1.Length != 0 && Name.Length != 0)
                s1 += Delimeter;
            s1 += Name;

            int k = Find(s1);
            if (k == -1)
                throw new Exception("Library.ProdProfile - Name \"" + s1 + "\" not found");
            l_bank.RemoveAt(k);
            Hash();
        }

        /// <summary>
        /// Maps a runtime type name to the Type names Set understands; other types give an empty
        /// string. data must not be null.
        /// </summary>
        private String KnownType(object data)
        {
            String type = String.Empty;
            switch (data.GetType().ToString())
            {
                case ("System.String"): type = "String"; break;
                case ("System.Int16"): type = "Int16"; break;
                case ("System.Int32"): type = "Int32"; break;
                case ("System.Int64"): type = "Int64"; break;
                case ("System.Single"): type = "Single"; break;
                case ("System.Double"): type = "Double"; break;
                case ("System.Decimal"): type = "Decimal"; break;
                case ("System.Boolean"): type = "Boolean"; break;
                case ("System.DateTime"): type = "DateTime"; break;
            }
            return type;
        }

        /// <summary>
        /// For each field named Clone, ignoring case, with a non-empty value, fills the record's
        /// other fields from the record that value points to. Root is emptied because CloneRecord
        /// works with full paths through ListEntry, GetData and SetData; it is restored at the end.
        /// </summary>
        private void ResolveClone()
        {
            String saveRoot = Root;
            Root = String.Empty;

            int n = l_bank.Count;
            for (int i = 0; i < n; i++)
            {
                ProdProfileEntry e = (ProdProfileEntry)l_bank[i];
                // HLen + 1 skips the delimiter to reach the field name.
                if (String.Compare(e.Path.Substring(e.HLen + 1), "Clone", true) == 0)
                {
                    String index = MyConvert.ToString(e.Data);
                    if (index.Length > 0)
                    {
                        ArrayList list = new ArrayList();
                        CloneRecord(e.Path.Substring(0, e.HLen), index, list);
                        // Clearing marks the record as resolved; later records cloning from it
                        // then copy its already-filled values.
                        e.Data = null;
                    }
                }
            }

            Root = saveRoot;
        }
        /// <summary>
        /// home is the record to fill and index the Product index of the source. The source path is
        /// home with the text inside the first parentheses after Product replaced, so home
        /// Product(5).Part(2) with index 3 gives Product(3).Part(2). When the source has its own
        /// Clone value, the chain is followed, with link holding the indexes already visited. The
        /// final source's fields, except Root, Index and Clone, are copied into home's existing
        /// fields by SetData, converted to home's types.
        /// </summary>
        private void CloneRecord(String home, String index, ArrayList link)
        {
            // The match ignores case and takes the first occurrence of Product in home.
            int i1 = home.IndexOf("Product", StringComparison.InvariantCultureIgnoreCase);
            if (i1 == -1)
                throw new Exception("Library.ProdProfile.CloneRecord - Cannot find \"" + "Product" + IndexOpen + "..." + IndexClose + "\"" + " root");
            int i2 = home.IndexOf(IndexOpen, i1);
            if (i2 == -1)
                throw new Exception("Library.ProdProfile.CloneRecord - Cannot find \"" + "Product" + IndexOpen + "..." + IndexClose + "\"" + " root");
            int i3 = home.IndexOf(IndexClose, i2 + 1);
            if (i3 == -1)
                throw new Exception("Library.ProdProfile.CloneRecord - Cannot find \"" + "Product" + IndexOpen + "..." + IndexClose + "\"" + " root");
            String prod = home.Substring(0, i2 + 1) + index + home.Substring(i3);

            String home_clone = prod + Delimeter + "Clone";
            Object hb = h_bank[home_clone.ToUpper()];
            // The source record must have a Clone field, even an empty one.
            if (hb == null)
                throw new Exception("Library.ProdProfile.CloneRecord - Cannot find reference \"" + index + "\" in " + home);
            ProdProfileEntry pe = (ProdProfileEntry)l_bank[(int)hb];
            String pi = MyConvert.ToString(pe.Data);

            if (pi.Length > 0)
            {
                // Example: 5 points to 3 and 3 back to 5. With home in Product(5) and index 3,
                // link becomes [3] and pi is 5; the recursion with 5 adds it and finds pi 3 in [3,
                // 5], so it throws. A record pointing to itself throws on the first check.
                link.Add(index);
                int l = link.Count;
                for (int i = 0; i < l; i++)
                    if (String.Compare(pi, (String)link[i], true) == 0)
                        throw new Exception("Library.ProdProfile.CloneRecord - Circular reference \"" + pi + "\" in " + prod);
                CloneRecord(home, pi, link);
            }
            else
            {
                // Only fields home already has are filled; GetData throws when the source lacks
                // one of them.
                String[] list = ListEntry(home);
                foreach (String path in list)
                    switch (path.ToUpper())
                    {
                        case ("ROOT"):
                        case ("INDEX"):
                        case ("CLONE"):
                            break;
                        default:
                            SetData(home + Delimeter + path, GetData(prod + Delimeter + path));
                            break;
                    }
            }
        }

        /// <summary>
        /// Opens the file with the Jet 4.0 OLE DB provider, collects the names of user tables in
        /// sorted order and passes them to GetAll, which opens its own connection. This connection
        /// is closed even when reading fails.
        /// </summary>
        private void DoDatabase(String f)
        {
            String connection = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + f + ";";
            OleDbConnection c = new OleDbConnection(connection);
            c.Open();
            try
            {
                DataTable d = c.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new Object[] { null, null, null, "TABLE" });
                ArrayList tables = new ArrayList();
                int col_type = 0;
                int col_name = 0;
                // Column positions in the schema table are found by name.
                for (int i = 0; i < d.Columns.Count; i++)
                    switch (d.Columns[i].ColumnName)
                    {
                        case ("TABLE_TYPE"): col_type = i; break;
                        case ("TABLE_NAME"): col_name = i; break;
                    }
                for (int i = 0; i < d.Rows.Count; i++)
                    if (d.Rows[i].ItemArray[col_type].ToString() == "TABLE")
                        tables.Add(d.Rows[i].ItemArray[col_name].ToString());
                // Tables load in name order, which sets the order of entries in the bank.
                tables.Sort();
                GetAll(connection, tables);
            }
            finally
            {
                c.Close();
            }
        }

        /// <summary>
        /// Each table becomes a record type named after it. Rows are read ordered by ROOT and
        /// INDEX, so every table needs those columns. A row's Root column names its parent record
        /// path (empty for top level), Index fills the parentheses, and each column becomes a
        /// field. Example: table Part, Root Product(1), Index 2 and column Size give
        /// Product(1).Part(2).Size with RLen 10 and HLen 18. Root and Index columns become fields
        /// too, and ProfileOut and CloneRecord pass them over.
        /// </summary>
        private void GetAll(string connection, ArrayList list)
        {
            int i1, i2, i3;

            OleDbConnection c = new OleDbConnection(connection);
            c.Open();
            try
            {
                int lm = list.Count;
                for (i2 = 0; i2 < lm; i2++)
                {
                    String table = (String)list[i2];
                    String query = "SELECT * FROM `" + table + "` ORDER BY ROOT, INDEX";
                    OleDbCommand command = new OleDbCommand(query, c);
                    OleDbDataReader reader = command.ExecuteReader();
                    try
                    {
                        ArrayList al_type = new ArrayList();
                        ArrayList al_schema = new ArrayList();
                        bool first = true;
                        while (reader.Read())
                        {
                            // Types and schemas come from the reader's schema table on the first
                            // row, in field order, so al_type and al_schema are indexed by field
                            // position. Unlisted column types give an empty type and schema, and
                            // Set then stores strings.
                            if (first)
                            {
                                first = false;
                                DataTable dt = reader.GetSchemaTable();
                                int dt_type = 0;
                                int dt_size = 0;
                                for (i1 = 0; i1 < dt.Columns.Count; i1++)
                                    switch (dt.Columns[i1].ColumnName)
                                    {
                                        case ("DataType"): dt_type = i1; break;
                                        case ("ColumnSize"): dt_size = i1; break;
                                    }
                                for (i1 = 0; i1 < dt.Rows.Count; i1++)
                                {
                                    String type = String.Empty;
                                    String schema = String.Empty;
                                    switch (dt.Rows[i1].ItemArray[dt_type].ToString())
                                    {
                                        case ("System.String"): type = "String"; schema = "TEXT(" + dt.Rows[i1].ItemArray[dt_size].ToString() + ")"; break;
                                        case ("System.Int16"): type = "Int16"; schema = "SHORT"; break;
                                        case ("System.Int32"): type = "Int32"; schema = "LONG"; break;
                                        case ("System.Int64"): type = "Int64"; schema = "LONG"; break;
                                        case ("System.Single"): type = "Single"; schema = "SINGLE"; break;
                                        case ("System.Double"): type = "Double"; schema = "DOUBLE"; break;
                                        case ("System.Decimal"): type = "Decimal"; schema = "DECIMAL"; break;
                                        case ("System.Boolean"): type = "Boolean"; schema = "BIT"; break;
                                        case ("System.DateTime"): type = "DateTime"; schema = "DATETIME"; break;
                                    }
                                    al_type.Add(type);
                                    al_schema.Add(schema);
                                }
                            }

                            String r = String.Empty;
                            try
                            {
                                r = MyConvert.ToString(reader["Root"]);
                                // A Root that AutoType.Test classifies as an integer type is
                                // treated as empty, making the row top level. A failed read leaves
                                // it empty too.
                                if (AutoType.Test(r).StartsWith("Int"))
                                    r = String.Empty;
                            }
                            catch { }

                            // Each !Global row is copied into a Packet, with DBNull turned into
                            // null, and appended to the Global array named after the table. Its
                            // index is the current array size, or 0 when the array does not exist
                            // yet.
                            if (String.Compare(r, "!Global", true) == 0)
                            {
                                Packet row = new Packet();
                                int fc = reader.FieldCount;
                                for (i3 = 0; i3 < fc; i3++)
                                {
                                    String n = reader.GetName(i3);
                                    object value = reader.GetValue(i3);
                                    if (value is DBNull)
                                        value = null;
                                    row[n] = value;
                                }
                                int g_max = 0;
                                if (Global.TestArray(table))
                                    g_max = Global.SizeArray(table);
                                Global[table, g_max] = row;
                            }
                            else
                            {
                                int rl = r.Length;

                                String i = String.Empty;
                                try
                                {
                                    i = MyConvert.ToString(reader["Index"]);
                                }
                                catch { }

                                String h = r;
                                if (h.Length != 0)
                                    h += Delimeter;
                                // A non-empty Root is joined with the delimiter; an empty one
                                // makes the table's record top level.
                                h += table + IndexOpen + i + IndexClose;
                                int hl = h.Length;

                                int fc = reader.FieldCount;
                                for (i3 = 0; i3 < fc; i3++)
                                {
                                    String path = h + Delimeter + reader.GetName(i3);
                                    object data = reader.GetValue(i3);
                                    // A repeated path overwrites the earlier entry's type, value
                                    // and schema.
                                    i1 = Find(path);
                                    if (i1 == -1)
                                    {
                                        ProdProfileEntry ei = new ProdProfileEntry();
                                        ei.RLen = rl;
                                        ei.HLen = hl;
                                        ei.PLen = path.Length;
                                        ei.Path = path;
                                        ei.Type = (String)al_type[i3];
                                        ei.Set(data);
                                        ei.Schema = (String)al_schema[i3];
                                        Add(ei);
                                    }
                                    else
                                    {
                                        ProdProfileEntry ei = (ProdProfileEntry)l_bank[i1];
                                        ei.Type = (String)al_type[i3];
                                        ei.Set(data);
                                        ei.Schema = (String)al_schema[i3];
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
            finally
            {
                c.Close();
            }

            // Removes entries whose Root names a parent record that was never loaded. All record
            // paths are gathered first. The bank is then walked from the end, so RemoveAt never
            // shifts an entry not yet visited. The set is case-sensitive, so a Root value must
            // match the parent's path exactly, including the table name's case. Entries with RLen
            // 0 are never removed.
            i1 = l_bank.Count;
            Hashtable h_home = new Hashtable();
            for (i3 = i1; i3 > 0; i3--)
            {
                ProdProfileEntry ei = (ProdProfileEntry)l_bank[i3 - 1];
                h_home[ei.Path.Substring(0, ei.HLen)] = null;
            }
            for (i3 = i1; i3 > 0; i3--)
            {
                ProdProfileEntry ei = (ProdProfileEntry)l_bank[i3 - 1];
                if (ei.RLen != 0)
                {
                    if (!h_home.Contains(ei.Path.Substring(0, ei.RLen)))
                        l_bank.RemoveAt(i3 - 1);
                }
            }
            // Positions changed, so the lookup is rebuilt.
            Hash();
        }
    }
}
