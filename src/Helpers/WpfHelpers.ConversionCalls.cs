/*
 * Wraps single framework calls in static methods: converting characters and bytes, reading and
 * writing BitVector32 sections, reading image, web response, regex and layout properties, writing
 * the registry, deriving bytes, arranging elements and ending a process. Each method just returns
 * or performs what its wrapped call does, with no shared state, so they can be called in any
 * order.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Helpers
{
	internal sealed partial class WpfHelpers
	{
		[SecuritySafeCritical]
		internal static int CharToInt(char value, char key1, int key2)
		{
			// Returns the UTF-16 code unit as a number; for example 'A' gives 65.
			return Convert.ToInt32(value);
		}

		[SecuritySafeCritical]
		internal static int ReadSectionValue(ref BitVector32 vector, BitVector32.Section section, short key1, short key2)
		{
			// The section masks and shifts the stored bits, so the result lies between zero and
			// the section's maximum value.
			return vector[section];
		}

		[SecuritySafeCritical]
		internal static void WriteSectionValue(ref BitVector32 vector, BitVector32.Section section, int value, short key1, int key2)
		{
			// The vector is passed by ref because BitVector32 is a struct; assigning into a copy
			// would leave the caller's vector unchanged.
			vector[section] = value;
		}

		[SecuritySafeCritical]
		internal static int GetPixelWidth<T0>(T0 source, short key1, char key2) where T0 : BitmapSource
		{
			return source.PixelWidth;
		}

		[SecuritySafeCritical]
		internal static float GetResolution<T0>(T0 image, char key1, int key2) where T0 : System.Drawing.Image
		{
			// Only the horizontal DPI is returned; an image's vertical resolution can differ.
			return image.HorizontalResolution;
		}

		[SecuritySafeCritical]
		internal static string EncodeToBase64(byte[] data, char key1, char key2)
		{
			return Convert.ToBase64String(data);
		}

		[SecuritySafeCritical]
		internal static HttpStatusCode GetStatusCode<T0>(T0 response, char key1, char key2) where T0 : HttpWebResponse
		{
			return response.StatusCode;
		}

		[SecuritySafeCritical]
		internal static string GetCaptureValue<T0>(T0 capture, short key1, short key2) where T0 : Capture
		{
			return capture.Value;
		}

		[SecuritySafeCritical]
		internal static void SetRegistryValue<T0, T1, T2>(T0 keyName, T1 valueName, T2 value, RegistryValueKind valueKind, int key1, int key2) where T0 : class where T1 : class
		{
			// Both names are cast through object to string, so at run time they must be strings or
			// null, or the cast throws InvalidCastException.
			Registry.SetValue((string)(object)keyName, (string)(object)valueName, value, valueKind);
		}

		[SecuritySafeCritical]
		internal static byte[] GetDerivedBytes<T0>(T0 deriveBytes, int count, short key1, char key2) where T0 : DeriveBytes
		{
			// For Rfc2898DeriveBytes, repeated calls continue the output stream, so two calls with
			// count 16 return different bytes.
			return deriveBytes.GetBytes(count);
		}

		[SecuritySafeCritical]
		internal static Rect GetVisualBounds<T0>(T0 visual, int key1, char key2) where T0 : Visual
		{
			// The bounds cover the visual and all its descendants, in the visual's own coordinate
			// space.
			return VisualTreeHelper.GetDescendantBounds(visual);
		}

		[SecuritySafeCritical]
		internal static Transform GetLayoutTransform<T0>(T0 element, int key1, char key2) where T0 : FrameworkElement
		{
			return element.LayoutTransform;
		}

		[SecuritySafeCritical]
		internal static void ArrangeElement<T0>(T0 element, Rect finalRect, char key1, short key2) where T0 : UIElement
		{
			element.Arrange(finalRect);
		}

		[SecuritySafeCritical]
		internal static void KillProcess<T0>(T0 process, char key1, int key2) where T0 : Process
		{
			process.Kill();
		}

		[SecuritySafeCritical]
		internal static FieldInfo FindField<T0, T1>(T1 type, T0 name, int key1, short key2) where T0 : class where T1 : Type
		{
			// The name must be a string at run time; GetField searches public fields only and
			// returns null when none matches.
			return type.GetField((string)(object)name);
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct ActivationState
		{
			internal bool IsActive;
		}
	}
}
