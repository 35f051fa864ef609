/*
 * Declares one yes-or-no check for a given date.
 */
using System;

namespace ralsaRa.Model
{
    public interface IFeriado
    {
        bool eFeriado(DateTime data);
    }
}
