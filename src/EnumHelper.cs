using System;
using System.Collections.Generic;

internal sealed class EnumHelper {
    /// <summary>
    /// Any enum type passes, since its base type is Enum; other types throw. Each public static
    /// field of an enum is one of its values.
    /// </summary>
    public static Enum[] GetEnumValues(Type type) {
        if (type.BaseType == typeof(Enum)) {
            System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            Enum[] values = new Enum[fields.Length];
            for (int i = 0; i < values.Length; i++) {
                values[i] = (Enum)fields[i].GetValue(null);
            }
            return values;
        }
        throw new Exception(ResourceLookup.Get(-1626430079));
    }
}
internal sealed class ArrayComparer {
    /// <summary>
    /// Both null counts as equal; one null does not. Elements compare with
    /// EqualityComparer&lt;T&gt;.Default.
    /// </summary>
    public static bool ArraysEqual<T>(T[] first, T[] second) {
        if (System.Object.ReferenceEquals(first, second)) {
            return true;
        }
        if (first == null || second == null) {
            return false;
        }
        if (first.Length != second.Length) {
            return false;
        }
        System.Collections.Generic.EqualityComparer<T> comparer = System.Collections.Generic.EqualityComparer<T>.Default;
        for (int i = 0; i < first.Length; i++) {
            if (!comparer.Equals(first[i], second[i])) {
                return false;
            }
        }
        return true;
    }
}
