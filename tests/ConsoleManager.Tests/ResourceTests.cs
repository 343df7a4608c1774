using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using CMControl;
using Xunit;

namespace ConsoleManager.Tests
{
	public class ResourceTests
	{
		// Every form, view and panel of the program that can be made without arguments is built once; the designer
		// code reads its .resx (ComponentResourceManager) and Properties.Resources images, so a missing resource
		// (MissingManifestResourceException, or a null image/ImageStream the designer code then uses) fails here.
		[Fact]
		public void EveryFormAndPanelConstructs()
		{
			ArrayList failed = new ArrayList();
			int built = 0;
			foreach (Type t in typeof(CMSystem).Assembly.GetTypes())
			{
				if (t.IsAbstract || !(typeof(Form).IsAssignableFrom(t) || typeof(UserControl).IsAssignableFrom(t)))
					continue;
				ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor == null)
					continue;
				try
				{
					((IDisposable)ctor.Invoke(null)).Dispose();
					built++;
				}
				catch (TargetInvocationException e)
				{
					failed.Add(t.FullName + ": " + e.InnerException);
				}
			}
			Assert.True(failed.Count == 0, string.Join("\n", (string[])failed.ToArray(typeof(string))));
			Assert.True(built > 0);
		}
	}
}
