/*
 * Singleton descriptor for the editable free-text comment column of parameter tables. The text is
 * read and written straight on the parameter, sorting compares the comment strings themselves, and
 * a row highlights when its comment differs from DefaultComment.
 */
using System;
using System.Text;
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.TableViews.Interfaces;

namespace Sumo.GUI.Basic.TableViews.ParameterDescriptors
{
    class CommentDescriptor : DescriptorBase<ITableViewParameter>
    {
        private static StringBuilder _sb = new StringBuilder();

        public static readonly CommentDescriptor Instance = new CommentDescriptor();

        private CommentDescriptor()
        {
            ColumnWidth = 100;
        }

        public override string Title
        {
            get
            {
                return "@TR_TABLEVIEW_HEADER_COMMENT";
            }
        }

        public override int AutoSizeColumnMinWidth
        {
            get
            {
                return 60;
            }
        }

        public override bool Editable
        {
            get
            {
                return true;
            }
        }

        public override bool Formatable
        {
            get
            {
                return false;
            }
        }

        public override bool CustomSort
        {
            get
            {
                return true;
            }
        }

        public override ColumnType ColumnType
        {
            get
            {
                return ColumnType.Text;
            }
        }

        public override string GetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv)
        {
            return parameter.Comment;
        }

        /// <summary>
        /// Always reports success, even when the text is unchanged, unlike the AOST column, which
        /// fails on no change.
        /// </summary>
        public override SetEvent SetStringValue(ITableViewParameter parameter, IFormatter format, IUnitConverter conv, string value)
        {
            parameter.Comment = value;
            return SetEvent.Succeed;
        }

        /// <summary>
        /// Returns the string itself as the sort key, so ordering follows string comparison rather
        /// than a converted number.
        /// </summary>
        public override IComparable GetSortingValue(ITableViewParameter parameter, IUnitConverter conv)
        {
            return parameter.Comment;
        }

        public override Boolean Highlighted(ITableViewParameter parameter)
        {
            // String operators compare by value, so only differing text highlights; a null and an
            // empty comment still count as different.
            return parameter.DefaultComment != parameter.Comment;
        }

        public override Boolean Errorous(ITableViewParameter parameter)
        {
            return parameter.Errorous;
        }

        /// <summary>
        /// Comment cells never offer expansion, even for array parameters.
        /// </summary>
        public override Boolean Extendable(ITableViewParameter parameter)
        {
            return false;
        }
    }
}
