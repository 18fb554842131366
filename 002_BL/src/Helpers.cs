/*
 * Parses a comma-separated list of page numbers, appending each page that lies in range to the
 * caller's list. It reports whether every entry was valid.
 */
using System.Collections.Generic;
using System;

namespace BL
{
    public static class Helpers
    {
        /// <summary>
        /// The list is changed in place. On failure, pages added before the bad entry stay in it,
        /// so "2, x" adds 2 and then returns false.
        /// </summary>
        public static bool ValidatePagesText(string pageNumbersText,int numOfPages,ref List<int>pageNumbers) {
            if (!string.IsNullOrWhiteSpace(pageNumbersText)) {
                

                foreach (var pageNum in pageNumbersText.Split(',')) {
                    // An empty entry, such as the one after a trailing comma in "1,", fails to
                    // parse and returns false.
                    if (!int.TryParse(pageNum.Trim(), out int page)) {
                        return false; 
                    } else {
                        // A page must lie in the document; duplicates are accepted. "1, 3" with
                        // 5 pages adds 1 and 3.
                        if (page > 0 && page <= numOfPages) {
                            pageNumbers.Add(page);
                        } else {
                            return false; 
                        }
                    }
                }

                return true;
            } else {
                // Null or blank text returns false and leaves the list untouched.
                return false; 
            }

            

        }
    }
}
