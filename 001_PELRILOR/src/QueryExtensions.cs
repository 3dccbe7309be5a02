using System;
using System.Collections;

public static class QueryExtensions {

    private delegate T PerformQuery<T>(String field);

    public static object TryGetVal(this IDictionary dic, object key) {
        try {
            return dic[key];
        } catch {
            //better to do nothing than implement this stuff everywhere
        }
        return null;
    }
        
    public static string ToDatabase(this string s) {
        string or;
        try {
            or = Convert.ToInt32(s).ToString();
        } catch {
            or = "'" + s.Replace("'", "''") + "'";
        }
        return or;
    }

    public static SQLiteQuery ToSQL(this string s, SQLiteDB db) {
        return new SQLiteQuery(db, s);
    }
        
    public static string AddParentheses(this string s) {
        return "(" + s + ")";
    }
        
    public static bool IsEmpty(this SQLiteQuery query) {
        return (!query.Step());
    }
        
    public static string TryGetString(this SQLiteQuery query, string field) {
        PerformQuery<String> foo = delegate(String x) {
            return query.GetString(x);
        };
        return TryGetVal(foo, field);
    }

    public static int TryGetInteger(this SQLiteQuery query, string field) {
        PerformQuery<int> foo = delegate(String x) {
            return query.GetInteger(x);
        };
        return TryGetVal(foo, field);
    }
 
    private static T TryGetVal<T>(PerformQuery<T> func, string field) {
        try {
            return func(field);
        } catch(Exception e) {
          #if UNITY_EDITOR
			UnityEngine.Debug.LogWarning(e.ToString() + "\n" + field);
				#endif 
        }
        return default(T);
    }
}
