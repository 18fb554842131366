/*
 * Holds a page's width and height as double values.
 */
using Common.Interfaces;
using Common.Models;
// ReSharper disable PossibleNullReferenceException

namespace NotaryArchiveUI.View.NotaryServices.PDF
{
    public class PageSize
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
