// Stand-in for the DynamoDB service itself (the game's server): plain in-memory tables, one set per region.
// What is written is kept; reads, queries and scans answer from it. Every table exists (an unknown one is
// empty). A table's key is the one its [DynamoDBTable] model class declares, or the one a test defines, or else
// the attributes of the first key a request names. Tests seed and inspect rows here and Reset it.
// When the setting GAME_SERVER_FOLDER (an environment variable) names a folder, a table is read at its first use
// from "<folder>/<region>/<table>.json", a JSON array of rows (strings as S, numbers as N), and written back
// there (whole, through a file beside it) after each request that changes it. Unset, the tables live in memory only.
// As DynamoDB does, a write whose number attribute (N) is not a number is refused and changes nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;

namespace Amazon.DynamoDBv2
{
    public static class InMemoryTables
    {
        public const string FolderSetting = "GAME_SERVER_FOLDER";

        static readonly Dictionary<string, Dictionary<string, InMemoryTable>> regions = new Dictionary<string, Dictionary<string, InMemoryTable>>();

        // The table of that name in that region, made on first use: empty, or read from the folder's data file.
        public static InMemoryTable Table(RegionEndpoint region, string tableName)
        {
            Dictionary<string, InMemoryTable> tables;
            if (!regions.TryGetValue(region.SystemName, out tables))
            {
                tables = new Dictionary<string, InMemoryTable>();
                regions[region.SystemName] = tables;
            }
            InMemoryTable table;
            if (!tables.TryGetValue(tableName, out table))
            {
                table = new InMemoryTable(tableName);
                string folder = Environment.GetEnvironmentVariable(FolderSetting);
                if (!string.IsNullOrEmpty(folder)) table.Load(Path.Combine(folder, region.SystemName, tableName + ".json"));
                tables[tableName] = table;
            }
            return table;
        }

        // Drops every table in every region.
        public static void Reset()
        {
            regions.Clear();
        }

        // Writes a model object into its table as DynamoDBContext.SaveAsync does.
        public static void Save<T>(RegionEndpoint region, T value)
        {
            ModelMap map = ModelMap.Of(typeof(T));
            map.Save(Table(region, map.TableName), value);
        }

        // Reads a model object from its table as DynamoDBContext.LoadAsync does (default when there is no row).
        public static T Load<T>(RegionEndpoint region, object hashKey, object rangeKey = null)
        {
            ModelMap map = ModelMap.Of(typeof(T));
            return (T)map.Load(Table(region, map.TableName), hashKey, rangeKey);
        }
    }

    public class InMemoryTable
    {
        string hashKey;
        string rangeKey;

        public InMemoryTable(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string HashKey
        {
            get { FindKeys(); return hashKey; }
        }

        public string RangeKey
        {
            get { FindKeys(); return rangeKey; }
        }

        // Takes the key from the model class of this table, once one is loaded.
        void FindKeys()
        {
            if (hashKey != null) return;
            ModelMap map = ModelMap.ForTable(Name);
            if (map != null)
            {
                hashKey = map.HashKey;
                rangeKey = map.RangeKey;
            }
        }

        // The rows, in the order they were first written.
        public readonly List<Dictionary<string, AttributeValue>> Items = new List<Dictionary<string, AttributeValue>>();

        // The data file the table is kept in, or null (in memory only).
        string file;

        internal void Load(string path)
        {
            file = path;
            if (!File.Exists(path)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                foreach (JsonElement row in doc.RootElement.EnumerateArray())
                    Items.Add(row.EnumerateObject().ToDictionary(a => a.Name, a => a.Value.ValueKind == JsonValueKind.String ? new AttributeValue { S = a.Value.GetString() }
                        : new AttributeValue { N = a.Value.ValueKind == JsonValueKind.Null ? null : a.Value.GetRawText() }));
        }

        void Store()
        {
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Written whole beside the data file, then put in its place: the file is never left half written.
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                writer.WriteStartArray();
                foreach (Dictionary<string, AttributeValue> row in Items)
                {
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, AttributeValue> a in row)
                    {
                        writer.WritePropertyName(a.Key);
                        if (a.Value.S != null) writer.WriteStringValue(a.Value.S);
                        else if (a.Value.N != null) writer.WriteRawValue(a.Value.N);
                        else writer.WriteNullValue();
                    }
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();
            }
            File.WriteAllBytes(file + ".tmp", stream.ToArray());
            File.Move(file + ".tmp", file, true);
        }

        // DynamoDB refuses a number attribute whose text is not a number, and writes nothing.
        static void CheckNumbers(Dictionary<string, AttributeValue> item)
        {
            // A number must fit a decimal here, so text such as 1E30 is refused by this stub,
            // while DynamoDB accepts it (up to 38 digits and magnitudes to 1E+125).
            foreach (KeyValuePair<string, AttributeValue> a in item)
                if (a.Value.N != null && !decimal.TryParse(a.Value.N, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal _))
                    throw Invalid("The parameter cannot be converted to a numeric value: " + a.Value.N);
        }

        public void DefineKeys(string hashKey, string rangeKey = null)
        {
            this.hashKey = hashKey;
            this.rangeKey = rangeKey;
        }

        // Writes the whole row, replacing the row with the same key.
        public void Put(Dictionary<string, AttributeValue> item)
        {
            // Until a key is known (no model class, no DefineKeys, no earlier keyed read), the row
            // is appended without a key check, so two puts of one item leave two rows. The service
            // always knows a table's key and replaces the row.
            if (HashKey != null)
            {
                CheckKeyValue(item, HashKey, "Missing the key " + HashKey + " in the item");
                if (RangeKey != null) CheckKeyValue(item, RangeKey, "Missing the key " + RangeKey + " in the item");
            }
            Dictionary<string, AttributeValue> copy = Copy(item);
            CheckNumbers(copy);
            int index = HashKey == null ? -1 : Items.FindIndex(i => SameKey(i, copy));
            if (index > -1) Items[index] = copy; else Items.Add(copy);
            Store();
        }

        // A copy of the row with that key, or null.
        public Dictionary<string, AttributeValue> Get(Dictionary<string, AttributeValue> key)
        {
            int index = IndexOfKey(key);
            return index > -1 ? Copy(Items[index]) : null;
        }

        internal int IndexOfKey(Dictionary<string, AttributeValue> key)
        {
            if (key == null || key.Count == 0) throw Invalid("The provided key element does not match the schema");
            if (HashKey == null)
            {
                List<string> names = key.Keys.ToList();
                // The key is taken from the order of the first key named: a key built as id then
                // ts makes id the hash key and ts the range key. The service uses the schema the
                // table was created with.
                DefineKeys(names[0], names.Count > 1 ? names[1] : null);
            }
            if (!key.ContainsKey(HashKey) || (RangeKey != null && !key.ContainsKey(RangeKey)) || key.Count != (RangeKey == null ? 1 : 2))
                throw Invalid("The provided key element does not match the schema");
            CheckKeyValue(key, HashKey, "The provided key element does not match the schema");
            if (RangeKey != null) CheckKeyValue(key, RangeKey, "The provided key element does not match the schema");
            return Items.FindIndex(i => SameKey(i, key));
        }

        internal bool SameKey(Dictionary<string, AttributeValue> a, Dictionary<string, AttributeValue> b)
        {
            return Same(Attr(a, HashKey), Attr(b, HashKey)) && (RangeKey == null || Same(Attr(a, RangeKey), Attr(b, RangeKey)));
        }

        static void CheckKeyValue(Dictionary<string, AttributeValue> item, string name, string missingMessage)
        {
            AttributeValue v = Attr(item, name);
            if (v == null || (v.S == null && v.N == null)) throw Invalid(missingMessage);
            if (v.S == string.Empty || v.N == string.Empty)
                throw Invalid("One or more parameter values are not valid. The AttributeValue for a key attribute cannot contain an empty string value. Key: " + name);
        }

        internal UpdateItemResponse Update(UpdateItemRequest request)
        {
            int index = IndexOfKey(request.Key);
            Dictionary<string, AttributeValue> old = index > -1 ? Items[index] : Copy(request.Key);
            Dictionary<string, AttributeValue> updated = Expression.Update(request.UpdateExpression, request.ExpressionAttributeNames, request.ExpressionAttributeValues, old);
            CheckNumbers(updated);
            if (index > -1) Items[index] = updated; else Items.Add(updated);
            Store();
            return new UpdateItemResponse();
        }

        internal QueryResponse Query(QueryRequest request)
        {
            Func<Dictionary<string, AttributeValue>, bool> condition;
            // Names are passed as null and QueryRequest has no ExpressionAttributeNames, so a
            // #name in the key condition is refused. Any attribute may be tested here, while the
            // service requires key attributes with = on the hash key.
            if (request.KeyConditionExpression != null)
                condition = Expression.Condition(request.KeyConditionExpression, null, request.ExpressionAttributeValues);
            else if (request.KeyConditions != null && request.KeyConditions.Count > 0)
                condition = Expression.Conditions(request.KeyConditions);
            else
                throw Invalid("Either the KeyConditions or KeyConditionExpression parameter must be specified in the request.");

            // An index named "<hash>-<range>-index" (or "<hash>-index") is sorted on its range key.
            string indexHash = null;
            string sortKey = RangeKey;
            if (request.IndexName != null)
            {
                string[] parts = request.IndexName.Split('-');
                // The sort key comes from the index name alone: score-time-index gives hash score
                // and sort time. A name not ending in -index gives none, leaving rows in write
                // order, while the service reads the index's declared key schema.
                indexHash = parts.Length > 1 && parts[parts.Length - 1] == "index" ? parts[0] : null;
                sortKey = parts.Length > 2 && parts[parts.Length - 1] == "index" ? parts[1] : null;
            }

            List<Dictionary<string, AttributeValue>> found = Items.Where(condition).ToList();
            if (sortKey != null)
            {
                found = found.Where(i => Attr(i, sortKey) != null).OrderBy(i => Attr(i, sortKey), ValueOrder.Instance).ToList();
                if (!request.ScanIndexForward) found.Reverse();
            }

            List<string> keyNames = new List<string> { HashKey, RangeKey, indexHash, sortKey };
            QueryResponse response = new QueryResponse();
            List<Dictionary<string, AttributeValue>> page = Page(found, request.ExclusiveStartKey, request.Limit, keyNames, response.LastEvaluatedKey);
            // Split on commas and matched by plain name, while the service resolves #names and
            // document paths in a projection. Select is not read here at all, so Select COUNT
            // still returns the rows.
            List<string> projection = request.ProjectionExpression == null ? null : request.ProjectionExpression.Split(',').Select(s => s.Trim()).ToList();
            foreach (Dictionary<string, AttributeValue> item in page) response.Items.Add(Project(item, projection));
            return response;
        }

        internal ScanResponse Scan(ScanRequest request)
        {
            Func<Dictionary<string, AttributeValue>, bool> filter = request.FilterExpression == null ? (i => true)
                : Expression.Condition(request.FilterExpression, null, request.ExpressionAttributeValues);
            ScanResponse response = new ScanResponse();
            List<Dictionary<string, AttributeValue>> page = Page(Items, request.ExclusiveStartKey, 0, new List<string> { HashKey, RangeKey }, response.LastEvaluatedKey);
            foreach (Dictionary<string, AttributeValue> item in page)
                if (filter(item)) response.Items.Add(Copy(item));
            return response;
        }

        // The rows after the start key, at most limit of them (0: all). When rows remain, lastKey gets the key
        // attributes of the last row given.
        List<Dictionary<string, AttributeValue>> Page(List<Dictionary<string, AttributeValue>> rows, Dictionary<string, AttributeValue> startKey, int limit,
            List<string> keyNames, Dictionary<string, AttributeValue> lastKey)
        {
            int start = 0;
            if (startKey != null && startKey.Count > 0)
            {
                int at = rows.FindIndex(r => startKey.All(k => Same(Attr(r, k.Key), k.Value)));
                // A start key that matches no row gives an empty page, while the service continues
                // after the key's place in key order even when no item has that key.
                start = at > -1 ? at + 1 : rows.Count;
            }
            List<Dictionary<string, AttributeValue>> page = rows.Skip(start).ToList();
            // Only Limit ends a page here; the service also cuts a page at 1 MB of data, which
            // never happens in this stub.
            if (limit > 0 && page.Count > limit)
            {
                page = page.Take(limit).ToList();
                Dictionary<string, AttributeValue> last = page[page.Count - 1];
                IEnumerable<string> names = HashKey == null ? last.Keys.ToList() : keyNames.Where(n => n != null).Distinct();
                foreach (string name in names)
                    if (last.ContainsKey(name)) lastKey[name] = Copy(last[name]);
            }
            return page;
        }

        internal static Dictionary<string, AttributeValue> Project(Dictionary<string, AttributeValue> item, List<string> names)
        {
            Dictionary<string, AttributeValue> copy = new Dictionary<string, AttributeValue>();
            foreach (KeyValuePair<string, AttributeValue> kv in item)
                if (names == null || names.Contains(kv.Key)) copy[kv.Key] = Copy(kv.Value);
            return copy;
        }

        internal static Dictionary<string, AttributeValue> Copy(Dictionary<string, AttributeValue> item)
        {
            return Project(item, null);
        }

        internal static AttributeValue Copy(AttributeValue value)
        {
            return new AttributeValue { S = value.S, N = value.N };
        }

        internal static AttributeValue Attr(Dictionary<string, AttributeValue> item, string name)
        {
            AttributeValue v;
            return name != null && item.TryGetValue(name, out v) ? v : null;
        }

        // Equal type and value; numbers compare as numbers.
        internal static bool Same(AttributeValue a, AttributeValue b)
        {
            if (a == null || b == null) return false;
            if (a.S != null || b.S != null) return a.S != null && b.S != null && string.Equals(a.S, b.S, StringComparison.Ordinal);
            if (a.N != null && b.N != null) return Number(a.N) == Number(b.N);
            return false;
        }

        internal static decimal Number(string n)
        {
            decimal d;
            if (n == null || !decimal.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw Invalid("The parameter cannot be converted to a numeric value: " + n);
            return d;
        }

        internal static string Number(decimal d)
        {
            return d.ToString("G29", CultureInfo.InvariantCulture);
        }

        internal static AmazonServiceException Invalid(string message)
        {
            return new AmazonServiceException(message);
        }
    }

    // Orders values as DynamoDB sorts keys: numbers by value, strings by code point.
    internal class ValueOrder : IComparer<AttributeValue>
    {
        internal static readonly ValueOrder Instance = new ValueOrder();

        public int Compare(AttributeValue a, AttributeValue b)
        {
            int? c = Expression.Compare(a, b);
            return c ?? 0;
        }
    }

    // The condition and update expressions the files use: comparisons (= <> < <= > >=) and BETWEEN joined by
    // AND; SET name = operand [+|- operand], … and ADD name number, …; names may be #placeholders and values
    // are :placeholders.
    internal static class Expression
    {
        internal static int? Compare(AttributeValue a, AttributeValue b)
        {
            if (a == null || b == null) return null;
            if (a.S != null && b.S != null) return Math.Sign(string.CompareOrdinal(a.S, b.S));
            if (a.S == null && b.S == null && a.N != null && b.N != null) return InMemoryTable.Number(a.N).CompareTo(InMemoryTable.Number(b.N));
            return null;
        }

        static bool Test(string op, AttributeValue a, AttributeValue b)
        {
            if (op == "=") return InMemoryTable.Same(a, b);
            int? c = Compare(a, b);
            if (c == null) return false;
            switch (op)
            {
                case "<>": return c != 0;
                case "<": return c < 0;
                case "<=": return c <= 0;
                case ">": return c > 0;
                case ">=": return c >= 0;
            }
            throw InMemoryTable.Invalid("Invalid operator: " + op);
        }

        // The legacy KeyConditions form: each attribute against its Condition.
        internal static Func<Dictionary<string, AttributeValue>, bool> Conditions(Dictionary<string, Condition> conditions)
        {
            return item => conditions.All(c =>
            {
                AttributeValue v = InMemoryTable.Attr(item, c.Key);
                List<AttributeValue> args = c.Value.AttributeValueList;
                switch (c.Value.ComparisonOperator.Value)
                {
                    // Only these operators are handled, while the service's KeyConditions also
                    // accept BEGINS_WITH, which is refused here.
                    case "EQ": return Test("=", v, args[0]);
                    case "LT": return Test("<", v, args[0]);
                    case "LE": return Test("<=", v, args[0]);
                    case "GT": return Test(">", v, args[0]);
                    case "GE": return Test(">=", v, args[0]);
                    case "BETWEEN": return Test(">=", v, args[0]) && Test("<=", v, args[1]);
                }
                throw InMemoryTable.Invalid("Unsupported comparison operator: " + c.Value.ComparisonOperator.Value);
            });
        }

        /// <summary>
        /// Only comparisons and BETWEEN joined by AND are parsed, so functions such as begins_with
        /// or attribute_exists, OR, NOT and parentheses are refused here, while the service accepts
        /// them.
        /// </summary>
        internal static Func<Dictionary<string, AttributeValue>, bool> Condition(string expression, Dictionary<string, string> names, Dictionary<string, AttributeValue> values)
        {
            Reader r = new Reader(expression, names, values);
            List<Func<Dictionary<string, AttributeValue>, bool>> terms = new List<Func<Dictionary<string, AttributeValue>, bool>>();
            do
            {
                Func<Dictionary<string, AttributeValue>, AttributeValue> left = r.Operand();
                if (r.IsWord("BETWEEN"))
                {
                    r.Next();
                    Func<Dictionary<string, AttributeValue>, AttributeValue> low = r.Operand();
                    r.Expect("AND");
                    Func<Dictionary<string, AttributeValue>, AttributeValue> high = r.Operand();
                    terms.Add(i => Test(">=", left(i), low(i)) && Test("<=", left(i), high(i)));
                }
                else
                {
                    string op = r.Next();
                    Func<Dictionary<string, AttributeValue>, AttributeValue> right = r.Operand();
                    terms.Add(i => Test(op, left(i), right(i)));
                }
            }
            while (r.IsWord("AND") && r.Next() != null);
            r.End();
            return item => terms.All(t => t(item));
        }

        // Applies the update to a copy of the row; every operand is read from the row as it was.
        internal static Dictionary<string, AttributeValue> Update(string expression, Dictionary<string, string> names, Dictionary<string, AttributeValue> values, Dictionary<string, AttributeValue> row)
        {
            Reader r = new Reader(expression, names, values);
            Dictionary<string, AttributeValue> result = InMemoryTable.Copy(row);
            List<Action> actions = new List<Action>();
            while (!r.AtEnd)
            {
                string clause = r.Next().ToUpperInvariant();
                // Only SET and ADD are read, so REMOVE and DELETE clauses and functions such as
                // if_not_exists or list_append are refused here, while the service accepts them.
                if (clause != "SET" && clause != "ADD") throw InMemoryTable.Invalid("Invalid UpdateExpression: unsupported clause " + clause);
                do
                {
                    string name = r.Name();
                    if (clause == "SET")
                    {
                        r.Expect("=");
                        AttributeValue value = Value(r.Operand(), row);
                        if (r.Is("+") || r.Is("-"))
                        {
                            bool plus = r.Next() == "+";
                            AttributeValue other = Value(r.Operand(), row);
                            if (value.N == null || other.N == null) throw InMemoryTable.Invalid("An operand in the update expression has an incorrect data type");
                            decimal a = InMemoryTable.Number(value.N), b = InMemoryTable.Number(other.N);
                            value = new AttributeValue { N = InMemoryTable.Number(plus ? a + b : a - b) };
                        }
                        AttributeValue set = InMemoryTable.Copy(value);
                        actions.Add(() => result[name] = set);
                    }
                    else
                    {
                        AttributeValue add = Value(r.Operand(), row);
                        AttributeValue current = InMemoryTable.Attr(row, name);
                        if (add.N == null || (current != null && current.N == null))
                            throw InMemoryTable.Invalid("An operand in the update expression has an incorrect data type");
                        decimal sum = InMemoryTable.Number(add.N) + (current == null ? 0m : InMemoryTable.Number(current.N));
                        actions.Add(() => result[name] = new AttributeValue { N = InMemoryTable.Number(sum) });
                    }
                }
                while (r.Is(",") && r.Next() != null);
            }
            // When two actions name the same attribute the later one wins here, while the service
            // refuses an update whose paths overlap.
            foreach (Action a in actions) a();
            return result;
        }

        static AttributeValue Value(Func<Dictionary<string, AttributeValue>, AttributeValue> operand, Dictionary<string, AttributeValue> row)
        {
            AttributeValue v = operand(row);
            if (v == null) throw InMemoryTable.Invalid("The provided expression refers to an attribute that does not exist in the item");
            return v;
        }

        // Reads the tokens of an expression: names, #names, :values, operators and commas.
        class Reader
        {
            readonly List<string> tokens = new List<string>();
            readonly Dictionary<string, string> names;
            readonly Dictionary<string, AttributeValue> values;
            int pos;

            internal Reader(string expression, Dictionary<string, string> names, Dictionary<string, AttributeValue> values)
            {
                this.names = names;
                this.values = values;
                int i = 0;
                while (i < expression.Length)
                {
                    char c = expression[i];
                    if (char.IsWhiteSpace(c)) { i++; continue; }
                    int start = i;
                    if (char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == ':')
                    {
                        i++;
                        while (i < expression.Length && (char.IsLetterOrDigit(expression[i]) || expression[i] == '_')) i++;
                    }
                    else if ((c == '<' || c == '>') && i + 1 < expression.Length && (expression[i + 1] == '=' || (c == '<' && expression[i + 1] == '>')))
                    {
                        i += 2;
                    }
                    else
                    {
                        i++;
                    }
                    tokens.Add(expression.Substring(start, i - start));
                }
            }

            internal bool AtEnd { get { return pos >= tokens.Count; } }

            internal bool Is(string token)
            {
                return !AtEnd && tokens[pos] == token;
            }

            internal bool IsWord(string word)
            {
                return !AtEnd && string.Equals(tokens[pos], word, StringComparison.OrdinalIgnoreCase);
            }

            internal string Next()
            {
                if (AtEnd) throw InMemoryTable.Invalid("Invalid expression: unexpected end of input");
                return tokens[pos++];
            }

            internal void Expect(string token)
            {
                string t = Next();
                if (!string.Equals(t, token, StringComparison.OrdinalIgnoreCase)) throw InMemoryTable.Invalid("Invalid expression: syntax error; token: \"" + t + "\"");
            }

            internal void End()
            {
                if (!AtEnd) throw InMemoryTable.Invalid("Invalid expression: syntax error; token: \"" + tokens[pos] + "\"");
            }

            // An attribute name, with a #placeholder resolved.
            internal string Name()
            {
                string t = Next();
                if (t.StartsWith("#"))
                {
                    string name;
                    if (names == null || !names.TryGetValue(t, out name))
                        throw InMemoryTable.Invalid("An expression attribute name used in the document path is not defined; attribute name: " + t);
                    return name;
                }
                // Any bare name is taken here, reserved words included, while the service refuses
                // a reserved word such as name or count unless it comes through a #placeholder.
                if (t.StartsWith(":") || !(char.IsLetter(t[0]) || t[0] == '_')) throw InMemoryTable.Invalid("Invalid expression: syntax error; token: \"" + t + "\"");
                return t;
            }

            // A :value, or an attribute of the row.
            internal Func<Dictionary<string, AttributeValue>, AttributeValue> Operand()
            {
                if (!AtEnd && tokens[pos].StartsWith(":"))
                {
                    string t = Next();
                    AttributeValue v;
                    if (values == null || !values.TryGetValue(t, out v))
                        throw InMemoryTable.Invalid("An expression attribute value used in expression is not defined; attribute value: " + t);
                    return item => v;
                }
                string name = Name();
                return item => InMemoryTable.Attr(item, name);
            }
        }
    }
}
