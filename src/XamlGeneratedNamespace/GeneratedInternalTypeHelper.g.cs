namespace XamlGeneratedNamespace {
	public sealed partial class GeneratedInternalTypeHelper : System.Windows.Markup.InternalTypeHelper {
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static double MeasureRectWidth(ref System.Windows.Rect rect, char key1, char key2) {
			return rect.Width;
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static void WriteValue<T0,T1>(T0 writer, T1 value, char key1, short key2) where T0 : System.IO.TextWriter where T1 : class {
			int selector = ((key2 ^ key1) - 123);
			if (selector == 0) {
				writer.Write((string)(object)value);
			}
			else if (selector == 1) {
				writer.WriteLine((string)(object)value);
			}
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static object GetPropertyValue2<T0,T1>(T0 property, T1 target, object[] index, int key1, short key2) where T0 : System.Reflection.PropertyInfo {
			return property.GetValue((object)target, index);
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static int ReadBlock<T0>(T0 stream, byte[] buffer, int offset, int count, char key1, int key2) where T0 : System.IO.Stream {
			return stream.Read(buffer, offset, count);
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static int AddElement<T0,T1>(T1 collection, T0 element, int key1, int key2) where T0 : System.Windows.UIElement where T1 : System.Windows.Controls.UIElementCollection {
			return collection.Add((System.Windows.UIElement)element);
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static float ParseSingle<T0>(T0 text, short key1, short key2) where T0 : class {
			return float.Parse((string)(object)text);
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static string[] SplitText<T0,T1>(T1 input, T0 pattern, short key1, short key2) where T0 : class where T1 : class {
			return System.Text.RegularExpressions.Regex.Split((string)(object)input, (string)(object)pattern);
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static System.Windows.VerticalAlignment GetVerticalAlignment<T0>(T0 element, char key1, int key2) where T0 : System.Windows.FrameworkElement {
			return element.VerticalAlignment;
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static string PadText<T0>(T0 text, int totalWidth, char paddingChar, char key1, int key2) where T0 : class {
			return ((string)(object)text).PadRight(totalWidth, paddingChar);
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static double GetSmallChange<T0>(T0 range, char key1, int key2) where T0 : System.Windows.Controls.Primitives.RangeBase {
			return range.SmallChange;
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static int ToInt32(int value, char key1, int key2) {
			return System.Convert.ToInt32(value);
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static string GetFileName<T0>(T0 dialog, char key1, short key2) where T0 : Microsoft.Win32.FileDialog {
			return dialog.FileName;
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static void SetHorizontalAlignment<T0>(T0 element, System.Windows.HorizontalAlignment alignment, int key1, int key2) where T0 : System.Windows.FrameworkElement {
			element.HorizontalAlignment = alignment;
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static void SetStrokeThickness<T0>(T0 shape, double thickness, char key1, short key2) where T0 : System.Windows.Shapes.Shape {
			shape.StrokeThickness = thickness;
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static void SetStrokeDashCap<T0>(T0 shape, System.Windows.Media.PenLineCap cap, short key1, short key2) where T0 : System.Windows.Shapes.Shape {
			shape.StrokeDashCap = cap;
		}
		
		[System.Security.SecuritySafeCriticalAttribute()]
		internal static double GetScreenHeight(int key1, short key2) {
			return System.Windows.SystemParameters.PrimaryScreenHeight;
		}

		// The five members that XAML loading calls on the helper, as the markup compiler writes them.
		protected override object CreateInstance(System.Type type, System.Globalization.CultureInfo culture) {
			return System.Activator.CreateInstance(type, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.CreateInstance, null, null, culture);
		}
		protected override object GetPropertyValue(System.Reflection.PropertyInfo propertyInfo, object target, System.Globalization.CultureInfo culture) {
			return propertyInfo.GetValue(target, System.Reflection.BindingFlags.Default, null, null, culture);
		}
		protected override void SetPropertyValue(System.Reflection.PropertyInfo propertyInfo, object target, object value, System.Globalization.CultureInfo culture) {
			propertyInfo.SetValue(target, value, System.Reflection.BindingFlags.Default, null, null, culture);
		}
		protected override System.Delegate CreateDelegate(System.Type delegateType, object target, string handler) {
			return ((System.Delegate)(target.GetType().InvokeMember("_CreateDelegate", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, target, new object[] { delegateType, handler }, null)));
		}
		protected override void AddEventHandler(System.Reflection.EventInfo eventInfo, object target, System.Delegate handler) {
			eventInfo.AddEventHandler(target, handler);
		}
	}
}
