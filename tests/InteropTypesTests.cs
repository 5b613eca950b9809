/*
 * Checks by reflection that each method of _DUsbX has a same-named method on MivelinUsbXClass with
 * the same DispId, and that the first name in the class's null-separated ComSourceInterfaces list
 * is _DUsbXEvents' full name.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ObnoTec;
using Xunit;

public class InteropTypesTests
{
    [Fact]
    public void ClassDispIdsMatchTheInterfaceAndSourceInterfaceIsNamedInFull()
    {
        foreach (MethodInfo method in typeof(_DUsbX).GetMethods())
        {
            MethodInfo onClass = typeof(MivelinUsbXClass).GetMethod(method.Name);
            Assert.Equal(method.GetCustomAttribute<DispIdAttribute>().Value, onClass.GetCustomAttribute<DispIdAttribute>().Value);
        }
        string names = typeof(MivelinUsbXClass).GetCustomAttribute<ComSourceInterfacesAttribute>().Value;
        Assert.Equal(typeof(_DUsbXEvents).FullName, names.Split('\0').First());
    }
}
