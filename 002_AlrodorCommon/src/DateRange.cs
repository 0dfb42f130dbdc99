/*
 * Holds a begin and end date that can be set only through the constructor. Nothing checks that
 * begin precedes end.
 */
using System;

namespace Alrodor.Common
{
	/// <summary>
	/// Summary description for DateRange.
	/// </summary>
	public struct DateRange
	{
		private DateTime _begin;
		private DateTime _end;

		public DateTime Begin
		{
			get { return _begin; }
		}

		public DateTime End
		{
			get { return _end; }
		}

		public DateRange(DateTime begin, DateTime end)
		{
			_begin = begin;
			_end = end;
		}
	}
}
