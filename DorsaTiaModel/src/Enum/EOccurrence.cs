/*
 * Three occurrence states; EventModel.occurrence_flag holds one of Current, Future or Past.
 */
using System;

namespace DorsaTia.Model.Enum
{
    public enum EOccurrence
    {
        Current,
        Future,
        Past
    }
}
