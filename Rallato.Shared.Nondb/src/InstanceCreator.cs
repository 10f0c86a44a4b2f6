/*
 * Loads an assembly from a file path, picks the first type that implements an interface whose full
 * name matches the given string, and constructs it with the given arguments. Not finding a match
 * gives null, and any exception is written to Console and also gives null.
 */
using System;
using System.Reflection;


namespace Rallato.Shared.Nondb
{
    public class InstanceCreator
    {
        private InstanceCreator(){}

		/// <summary>
		/// Type.ToString returns the namespace-qualified name, so criteria must look like
		/// "Ns.IName". Criteria that are not a string become null through "as" and never match.
		/// </summary>
		internal static bool MyInterfaceFilter(Type typeObj, Object criteriaObj)
		{
			if(typeObj.ToString() == criteriaObj as string)
				return true;
			else
				return false;
		}
		
        public static object CreateObjectInstance(string objectType, string assemblyFileName, object[] constructorParams)
		{
          	try
			{
				Type[] t = Assembly.Load(AssemblyName.GetAssemblyName(assemblyFileName)).GetTypes();  //load the assembly to check

				Type matchingType =null;
				// Types are scanned in GetTypes order, so if several types implement the
				// interface, the first one wins.
				foreach(Type tp in t)              //find the matching class type
				{
					Type[] it = tp.FindInterfaces(new TypeFilter(MyInterfaceFilter), objectType);   
					if(it.Length > 0)
					{
						matchingType = tp;
						break;
					}
				}

			  if(matchingType  == null)  //didn't find type
				  return null;

              // Activator chooses the constructor that fits constructorParams; when none fits, it
              // throws, and the catch below turns that into null.
              return Activator.CreateInstance(matchingType, constructorParams);
			}
			catch(Exception e)
			{
				Console.WriteLine("Error creating instance of object: " + e.Message);
			}
			
			return null;
		}

    }
}
