/*
 * Three public static Assembly references, each a single value per application domain and null
 * until assigned.
 */
using System.Reflection;
using Esnek.BLL;

public static partial class CommonMethods
{
    public static Assembly loAssembly { get; set; }

    public static Assembly StatisticsAssembly { get; set; }

    public static Assembly RoutinesAssembly { get; set; }
}
