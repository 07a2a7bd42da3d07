/*
 * Power-of-two flags that combine by bitwise OR; for example, Key|Value gives 5.
 */
using System;
using Microsoft.Win32;
namespace DrataNia {
    [Flags]
    public enum RegChangeNotifyFilter {
        Key = 1,
        Attribute = 2,
        Value = 4,
        Security = 8,
    }
}
