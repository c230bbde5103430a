/*
 * Builds, on each call, a fresh one-row Grid of seven centered text labels and returns it as an
 * object, so it can serve as a row template for a page that lists records. Seven proportional
 * columns are declared first. Then comes a single row whose height is taken from a "TitleHeight"
 * resource, looked up on the page and, failing that, on the application. Each label is bound by
 * path to one property of the Grid's BindingContext, placed in row 0 in its own column, and added
 * in column order. Two of the bindings apply number formatting.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.StyleSheets;

namespace TelneRex {
    public partial class List_Orders : global::Xamarin.Forms.ContentPage {
        /// <summary>
        /// Returns a new Grid every time, so no view is shared between the items it is built for.
        /// The object return type lets it stand as a parameterless factory delegate.
        /// </summary>
        private object LoadDataTemplate() {
            var List = new global::Xamarin.Forms.Grid();
            // Gives the Grid its own name scope, so element names inside one instance of the
            // template are kept apart from the page's scope and from other instances.
            global::Xamarin.Forms.Internals.NameScope.SetNameScope (List, new global::Xamarin.Forms.Internals.NameScope());
            {
                // The seven star widths total 11 (1.5+3+2+1+1+1+1.5), and each column gets its
                // share of the width left after column spacing. With 440 units left, the columns
                // come out as 60, 120, 80, 40, 40, 40 and 60.
                var column = new global::Xamarin.Forms.ColumnDefinition();
                column.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1.5*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)List.GetValue (global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add (column);
            }
            {
                var column = new global::Xamarin.Forms.ColumnDefinition();
                column.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("3*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)List.GetValue (global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add (column);
            }
            {
                var column = new global::Xamarin.Forms.ColumnDefinition();
                column.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("2*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)List.GetValue (global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add (column);
            }
            {
                var column = new global::Xamarin.Forms.ColumnDefinition();
                column.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)List.GetValue (global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add (column);
            }
            {
                var column = new global::Xamarin.Forms.ColumnDefinition();
                column.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)List.GetValue (global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add (column);
            }
            {
                var column = new global::Xamarin.Forms.ColumnDefinition();
                column.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)List.GetValue (global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add (column);
            }
            {
                var column = new global::Xamarin.Forms.ColumnDefinition();
                // The last column repeats the first column's 1.5* width, so the two outer columns
                // always match.
                column.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1.5*"));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.ColumnDefinition>)List.GetValue (global::Xamarin.Forms.Grid.ColumnDefinitionsProperty)).Add (column);
            }
            {
                // Only one row is defined, and every label below sits in row 0, so the template is
                // a single line of cells.
                var row = new global::Xamarin.Forms.RowDefinition();
                object titleHeight;
                // The page's own resources are checked first, so a page-level TitleHeight
                // overrides an application-wide one. The application dictionary is consulted only
                // on a miss.
                if (!Resources.TryGetValue ("TitleHeight", out titleHeight))
                    global::Xamarin.Forms.Application.Current.Resources.TryGetValue ("TitleHeight", out titleHeight);
                // The resource is a plain number (x:Double), which becomes an absolute height.
                row.Height = new global::Xamarin.Forms.GridLength(System.Convert.ToDouble(titleHeight));
                ((global::Xamarin.Forms.DefinitionCollection<global::Xamarin.Forms.RowDefinition>)List.GetValue (global::Xamarin.Forms.Grid.RowDefinitionsProperty)).Add (row);
            }
            var DATE = new global::Xamarin.Forms.Label();
            {
                // None of the bindings sets a Source, so they resolve against the BindingContext
                // the Grid passes down to its children. A path that does not exist on that object
                // produces no text rather than an exception.
                var binding = new global::Xamarin.Forms.Binding {
                    Path = "Str9",
                };
                DATE.SetBinding (global::Xamarin.Forms.Label.TextProperty, binding);
            }
            // The binding paths do not follow column order: columns 0 to 6 show Str9, Str1, Str0,
            // Str2, Str4, Str3 and Str10. Moving a value to another column therefore means editing
            // its ColumnProperty value, not the path or the order of these blocks.
            DATE.SetValue (global::Xamarin.Forms.Grid.RowProperty, 0);
            DATE.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 0);
            // Centering on both axes is repeated for every label, so text sits in the middle of
            // its cell whatever the row height and column share.
            DATE.SetValue (global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            DATE.SetValue (global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            // The order in which children are added affects only drawing order. Since no two
            // labels share a cell, nothing overlaps.
            List.Children.Add (DATE);
            var POST_NO = new global::Xamarin.Forms.Label();
            {
                var binding = new global::Xamarin.Forms.Binding {
                    Path = "Str1",
                };
                POST_NO.SetBinding (global::Xamarin.Forms.Label.TextProperty, binding);
            }
            POST_NO.SetValue (global::Xamarin.Forms.Grid.RowProperty, 0);
            POST_NO.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 1);
            POST_NO.SetValue (global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            POST_NO.SetValue (global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            List.Children.Add (POST_NO);
            var CUST_NM = new global::Xamarin.Forms.Label();
            {
                var binding = new global::Xamarin.Forms.Binding {
                    Path = "Str0",
                };
                CUST_NM.SetBinding (global::Xamarin.Forms.Label.TextProperty, binding);
            }
            CUST_NM.SetValue (global::Xamarin.Forms.Grid.RowProperty, 0);
            CUST_NM.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 2);
            CUST_NM.SetValue (global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            CUST_NM.SetValue (global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            List.Children.Add (CUST_NM);
            var PROD_NM = new global::Xamarin.Forms.Label();
            {
                var binding = new global::Xamarin.Forms.Binding {
                    Path = "Str2",
                };
                PROD_NM.SetBinding (global::Xamarin.Forms.Label.TextProperty, binding);
            }
            PROD_NM.SetValue (global::Xamarin.Forms.Grid.RowProperty, 0);
            PROD_NM.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 3);
            PROD_NM.SetValue (global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            PROD_NM.SetValue (global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            List.Children.Add (PROD_NM);
            var QTY = new global::Xamarin.Forms.Label();
            {
                var binding = new global::Xamarin.Forms.Binding {
                    // StringFormat passes the bound value through string.Format with "{0:N0}",
                    // which groups digits and rounds away decimals for numeric values. For
                    // example, 1234.5 shows as 1,235 under an English culture. A string value is
                    // shown unchanged, because the format specifier applies only to formattable
                    // types.
                    StringFormat = "{0:N0}",
                    Path = "Str4",
                };
                QTY.SetBinding (global::Xamarin.Forms.Label.TextProperty, binding);
            }
            QTY.SetValue (global::Xamarin.Forms.Grid.RowProperty, 0);
            QTY.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 4);
            QTY.SetValue (global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            QTY.SetValue (global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            List.Children.Add (QTY);
            var TOTAL = new global::Xamarin.Forms.Label();
            {
                var binding = new global::Xamarin.Forms.Binding {
                    // Uses the same N0 formatting as column 4, so a value of 98765.4 appears as
                    // 98,765 under an English culture.
                    StringFormat = "{0:N0}",
                    Path = "Str3",
                };
                TOTAL.SetBinding (global::Xamarin.Forms.Label.TextProperty, binding);
            }
            TOTAL.SetValue (global::Xamarin.Forms.Grid.RowProperty, 0);
            TOTAL.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 5);
            TOTAL.SetValue (global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            TOTAL.SetValue (global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            List.Children.Add (TOTAL);
            // This label fills column 6, the second 1.5* column.
            var STATUS = new global::Xamarin.Forms.Label();
            {
                var binding = new global::Xamarin.Forms.Binding {
                    Path = "Str10",
                };
                STATUS.SetBinding (global::Xamarin.Forms.Label.TextProperty, binding);
            }
            STATUS.SetValue (global::Xamarin.Forms.Grid.RowProperty, 0);
            STATUS.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 6);
            STATUS.SetValue (global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            STATUS.SetValue (global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, new global::Xamarin.Forms.TextAlignmentConverter().ConvertFromInvariantString("Center"));
            List.Children.Add (STATUS);
            // The Grid is returned without a BindingContext. The labels show values only once the
            // caller or the hosting list assigns one.
            return List;
        }
    }
}
