using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Windows.Media.TextFormatting;
using System.Threading;
using System.Collections;
using System.Reflection;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Linq;
using System.Security;

namespace Helpers
{
    internal sealed partial class WpfHelpers
    {
        #region Method

        /// <summary>
        /// 取得对话框所选档案的档名 (Get the file name selected in the dialog.)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="dialog">型别为 Microsoft.Win32.FileDialog的物件 (Object of type Microsoft.Win32.FileDialog.)</param>
        /// <returns>型别为 string的物件 (Object of type string.)</returns>
        [SecuritySafeCritical]
        internal static string GetFileName<T0>(T0 dialog, int keyA, int keyB) where T0 : Microsoft.Win32.FileDialog
        {
            // Every routine here acts only when the XOR of its two key arguments equals its own
            // constant, here 81 (e.g. keyA 80, keyB 1). Any other pair takes the default branch.
            switch ((keyA ^ keyB) - 81)
            {
                case 0:
                    {
                        return dialog.FileName;
                    }
                default:
                    {
                        // Null is the mismatch result, and also what a caller sees for a failed
                        // gate, not an empty selection.
                        return null;
                    }
            }
        }

        /// <summary>
        /// 取得新值 (Get the new value.)
        /// </summary>
        /// <param name="args">型别为 System.Windows.DependencyPropertyChangedEventArgs的实体 (Entity of type System.Windows.DependencyPropertyChangedEventArgs.)</param>
        /// <returns>型别为 object的物件 (Object of type object.)</returns>
        [SecuritySafeCritical]
        internal static object GetNewValue(ref System.Windows.DependencyPropertyChangedEventArgs args, int keyA, int keyB)
        {
            // Gate: keyB ^ keyA must equal 87. The args struct is passed by ref, so the caller's
            // variable must be assignable.
            switch ((keyB ^ keyA) - 87)
            {
                case 0:
                    {
                        return args.NewValue;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// 移动到最左边 (Move to left edge)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="viewer">型别为 System.Windows.Controls.ScrollViewer的物件 (Object of type System.Windows.Controls.ScrollViewer.)</param>
        [SecuritySafeCritical]
        internal static void ScrollViewerToLeftEdge<T0>(T0 viewer, char keyA, short keyB) where T0 : System.Windows.Controls.ScrollViewer
        {
            // char and short both widen to int, so keyB ^ keyA is computed on their numeric codes
            // and must equal 40. On a mismatch nothing scrolls and no error is raised.
            switch ((keyB ^ keyA) - 40)
            {
                case 0:
                    {
                        viewer.ScrollToLeftEnd();
                        break;
                    }
            }
        }

        #region 设定底部位置 (Set the bottom position)

        /// <summary>
        /// 设定底部位置 (Set the bottom position)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="element">型别为 System.Windows.UIElement的物件 (Object of type System.Windows.UIElement.)</param>
        /// <param name="bottom">型别为 double的实体 (Entity of type double.)</param>
        [SecuritySafeCritical]
        internal static void SetElementBottom<T0>(T0 element, double bottom, int keyA, short keyB) where T0 : System.Windows.UIElement
        {
            // On a mismatch the element keeps its previous Canvas.Bottom value.
            switch ((keyB ^ keyA) - 67)
            {
                case 0:
                    {
                        // The attached Bottom value only moves the element when its parent is a
                        // Canvas.
                        Canvas.SetBottom(element, bottom);
                        break;
                    }
            }
        }

        #endregion
        #region 返回最小值 (Return the minimum value)

        /// <summary>
        /// 返回最小值 (Return the minimum value)
        /// </summary>
        /// <param name="a">型别为 double的实体 (Entity of type double.)</param>
        /// <param name="c">型别为 double的实体 (Entity of type double.)</param>
        /// <returns>型别为 double的实体 (Entity of type double.)</returns>
        [SecuritySafeCritical]
        internal static double SmallerValue(double a, double c, char keyA, short keyB)
        {
            // Both keys widen to int before the XOR. The gate passes only when they differ in the
            // lowest bit alone, e.g. keyA 'A' (65) and keyB 64.
            switch ((keyA ^ keyB) - 1)
            {
                case 0:
                    {
                        // If either argument is NaN, Math.Min returns NaN.
                        return System.Math.Min(a, c);
                    }
                default:
                    {
                        // On a mismatch a is returned unchanged, so the result may be larger than
                        // c.
                        return a;
                    }
            }
        }

        #endregion
        #region 比较并交换 (Compare and exchange)

        /// <summary>
        /// 比较并交换 (Compare and exchange)
        /// </summary>
        /// <param name="location">型别为 ref int的实体 (Entity of type ref int.)</param>
        /// <param name="value">型别为 int的实体 (Entity of type int.)</param>
        /// <param name="comparand">型别为 int的实体 (Entity of type int.)</param>
        /// <returns>型别为 int的实体 (Entity of type int.)</returns>
        [SecuritySafeCritical]
        internal static int CompareExchangeInt(ref int location, int value, int comparand, short keyA, short keyB)
        {
            // Gate: keyB ^ keyA must equal 66 (e.g. 64 ^ 2). On a mismatch the call returns value
            // and leaves location untouched, so the result cannot be read as the prior content of
            // location.
            switch ((keyB ^ keyA) - 66)
            {
                case 0:
                    {
                        // Stores value only when location equals comparand, and always returns
                        // what location held before the call. The caller sees a swap happened when
                        // the result equals comparand.
                        return System.Threading.Interlocked.CompareExchange(ref location, value, comparand);
                    }
                default:
                    {
                        return value;
                    }
            }
        }

        #endregion
        #region 鼠标左键按下状态 (mouse press state)

        /// <summary>
        /// 鼠标左键按下状态 (mouse press state)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="args">型别为 System.Windows.Input.MouseEventArgs的物件 (Object of type System.Windows.Input.MouseEventArgs.)</param>
        /// <returns>型别为 System.Windows.Input.MouseButtonState的实体 (Entity of type System.Windows.Input.MouseButtonState.)</returns>
        [SecuritySafeCritical]
        internal static System.Windows.Input.MouseButtonState GetLeftButtonState<T0>(T0 args, short keyA, short keyB) where T0 : System.Windows.Input.MouseEventArgs
        {
            switch ((keyA ^ keyB) - 71)
            {
                case 0:
                    {
                        return args.LeftButton;
                    }
                default:
                    {
                        // Released on a mismatch, so a held button reads as not pressed.
                        return System.Windows.Input.MouseButtonState.Released;
                    }
            }
        }

        #endregion
        #region 创建依赖属性 (Create a dependency property)

        /// <summary>
        /// 创建依赖属性 (Create a dependency property)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <typeparam name="T3"></typeparam>
        /// <param name="name">型别为 T3的实体 (Entity of type T3.)</param>
        /// <param name="propertyType">型别为 T1的实体 (Entity of type T1.)</param>
        /// <param name="ownerType">型别为 T0的实体 (Entity of type T0.)</param>
        /// <param name="metadata">型别为 T2的实体 (Entity of type T2.)</param>
        /// <returns>型别为 System.Windows.DependencyProperty的物件 (Object of type System.Windows.DependencyProperty.)</returns>
        [SecuritySafeCritical]
        internal static System.Windows.DependencyProperty RegisterDependencyProperty<T0, T1, T2, T3>(T3 name, T1 propertyType, T0 ownerType, T2 metadata, short keyA, int keyB)
            where T0 : System.Type
            where T1 : System.Type
            where T2 : PropertyMetadata
            where T3 : class
        {
            switch ((keyB ^ keyA) - 68)
            {
                case 0:
                    {
                        // The double cast through object lets T3 stay a plain class constraint.
                        // Any name that is not a string throws InvalidCastException here instead
                        // of reaching Register.
                        return System.Windows.DependencyProperty.Register((string)(object)name, propertyType, ownerType, metadata);
                    }
                default:
                    {
                        // A null here means nothing was registered. Storing it in a static field
                        // leaves the property unusable.
                        return null;
                    }
            }
        }

        #endregion
        #region 取得笔形游标 (get pen cursor)

        /// <summary>
        /// 取得笔形游标 (get pen cursor)
        /// </summary>
        /// <returns>型别为 System.Windows.Input.Cursor的物件 (Object of type System.Windows.Input.Cursor.)</returns>
        [SecuritySafeCritical]
        internal static System.Windows.Input.Cursor GetPenCursor(short keyA, short keyB)
        {
            // Null on a mismatch. Assigning it to a Cursor property leaves the default cursor in
            // effect.
            switch ((keyA ^ keyB) - 101)
            {
                case 0:
                    {
                        return System.Windows.Input.Cursors.Pen;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        #endregion
        #region 迭代器 (traverser)

        /// <summary>
        /// 迭代器 (traverser)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="nodes">型别为 T0的实体 (Entity of type T0.)</param>
        /// <returns>型别为 System.Collections.IEnumerator的物件 (Object of type System.Collections.IEnumerator.)</returns>
        [SecuritySafeCritical]
        internal static System.Collections.IEnumerator GetNodeEnumerator<T0>(T0 nodes, short keyA, char keyB) where T0 : System.Xml.XmlNodeList
        {
            // A null enumerator on a mismatch throws on the first MoveNext, so callers must check
            // it.
            switch ((keyB ^ keyA) - 43)
            {
                case 0:
                    {
                        return nodes.GetEnumerator();
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        #endregion
        #region 返回XML节点的文字 (Returns the inner text of an XML node.)

        /// <summary>
        /// 返回XML节点的文字 (Returns the inner text of an XML node.)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="node">型别为 System.Xml.XmlNode的物件 (Object of type System.Xml.XmlNode.)</param>
        /// <returns>型别为 string的物件 (Object of type string.)</returns>
        [SecuritySafeCritical]
        internal static string GetInnerText<T0>(T0 node, char keyA, char keyB) where T0 : System.Xml.XmlNode
        {
            // Gate: keyB ^ keyA must equal 48. A null result means the gate failed, since
            // InnerText itself is never null.
            switch ((keyB ^ keyA) - 48)
            {
                case 0:
                    {
                        return node.InnerText;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        #endregion
        #region 打印 (Print)

        /// <summary>
        /// 打印 (Print)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="document">型别为 T0的实体 (Entity of type T0.)</param>
        [SecuritySafeCritical]
        internal static void PrintContent<T0>(T0 document, int keyA, int keyB) where T0 : System.Drawing.Printing.PrintDocument
        {
            // On a mismatch nothing prints and no error is raised.
            switch ((keyB ^ keyA) - 55)
            {
                case 0:
                    {
                        // Print runs the document's BeginPrint, PrintPage and EndPrint handlers,
                        // which must be attached first.
                        document.Print();
                        break;
                    }
            }
        }

        #endregion
        #region 显示对话框 (Displays a dialog box.)

        /// <summary>
        /// 显示对话框 (Displays a dialog box.)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="dialog">型别为 T0的物件 (Object of type T0.)</param>
        /// <returns>型别为 System.Windows.Forms.DialogResult的实体 (Entity of type System.Windows.Forms.DialogResult.)</returns>
        [SecuritySafeCritical]
        internal static System.Windows.Forms.DialogResult ShowDialogResult<T0>(T0 dialog, char keyA, int keyB) where T0 : System.Windows.Forms.CommonDialog
        {
            // None on a mismatch means no dialog was shown. It differs from Cancel, which the user
            // chose.
            switch ((keyB ^ keyA) - 71)
            {
                case 0:
                    {
                        // ShowDialog blocks until the dialog closes.
                        return dialog.ShowDialog();
                    }
                default:
                    {
                        return System.Windows.Forms.DialogResult.None;
                    }
            }
        }

        #endregion
        #region 得到指定的上页边距 (The specified top margin is obtained.)

        /// <summary>
        /// 得到指定的上页边距 (The specified top margin is obtained.)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="margins">型别为 T0的实体 (Entity of type T0.)</param>
        /// <returns>型别为 int的实体 (Entity of type int.)</returns>
        [SecuritySafeCritical]
        internal static int GetTopMargin<T0>(T0 margins, char keyA, int keyB) where T0 : System.Drawing.Printing.Margins
        {
            // Gate: keyB ^ keyA must equal 109. On a mismatch the result is a fixed 8, not the
            // margin, so it cannot be told apart from a real top margin of 8.
            switch ((keyB ^ keyA) - 109)
            {
                case 0:
                    {
                        return margins.Top;
                    }
                default:
                    {
                        return 8;
                    }
            }
        }

        #endregion
        #region 得到纸张的尺寸 (Gets the size of the paper.)

        /// <summary>
        /// 得到纸张的尺寸 (Gets the size of the paper.)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="settings">型别为 T0的实体 (Entity of type T0.)</param>
        /// <returns>型别为 System.Drawing.Printing.PaperSize的实体 (Entity of type System.Drawing.Printing.PaperSize.)</returns>
        [SecuritySafeCritical]
        internal static System.Drawing.Printing.PaperSize GetPaperSize<T0>(T0 settings, short keyA, int keyB) where T0 : System.Drawing.Printing.PageSettings
        {
            // Null on a mismatch, so Width and Height must not be read without a check.
            switch ((keyB ^ keyA) - 61)
            {
                case 0:
                    {
                        return settings.PaperSize;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        #endregion
        #region 返回给定程序集的名字 (Returns the name of the given assembly.)

        /// <summary>
        /// 返回给定程序集的名字 (Returns the name of the given assembly.)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="assembly">型别为 T0的物件 (Object of type T0.)</param>
        /// <returns>型别为 System.Reflection.AssemblyName的物件 (Object of type System.Reflection.AssemblyName.)</returns>
        [SecuritySafeCritical]
        internal static System.Reflection.AssemblyName GetAssemblyName<T0>(T0 assembly, int keyA, int keyB) where T0 : System.Reflection.Assembly
        {
            // Gate: keyA ^ keyB must equal 86. GetName returns a fresh AssemblyName on each call.
            switch ((keyA ^ keyB) - 86)
            {
                case 0:
                    {
                        return assembly.GetName();
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        #endregion
        #region 按名称和绑定标志查找属性 (Finds a property by name and binding flags.)

        /// <summary>
        /// 按名称和绑定标志查找属性 (Finds a property by name and binding flags.)
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <typeparam name="T1"></typeparam>
        /// <param name="type">型别为 T1的实体 (Entity of type T1.)</param>
        /// <param name="name">型别为 T0的实体 (Entity of type T0.)</param>
        /// <param name="flags">型别为 System.Reflection.BindingFlags的实体 (Entity of type System.Reflection.BindingFlags.)</param>
        /// <returns>型别为 System.Reflection.PropertyInfo的物件 (Object of type System.Reflection.PropertyInfo.)</returns>
        [SecuritySafeCritical]
        internal static System.Reflection.PropertyInfo FindProperty<T0, T1>(T1 type, T0 name, System.Reflection.BindingFlags flags, int keyA, short keyB)
            where T0 : class
            where T1 : System.Type
        {
            switch ((keyA ^ keyB) - 14)
            {
                case 0:
                    {
                        // Same cast rule as the property registration: a non-string name throws
                        // InvalidCastException. GetProperty throws AmbiguousMatchException when
                        // more than one property matches name and flags.
                        return type.GetProperty((string)(object)name, flags);
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        #endregion

        #endregion
    }
}
