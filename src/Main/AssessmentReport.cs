/*
 * Holds one assessment's report data: a type code, a name, entry dates, and one of two score
 * collections. Each constructor fills only one collection. The other keeps its empty default list.
 */
using System.Collections.Generic;

namespace Main
{
    public class AssessmentReport
    {
        public int type;
        public string name;
        public List<List<float>> scores = new List<List<float>>();
        public List<ChartUtil.Series> scoresTremor = new List<ChartUtil.Series>();
        public List<string> entryDate;

        public AssessmentReport(int type, string name, List<string> entryDate, List<List<float>> scores)
        {
            this.type = type;
            this.name = name;
            this.entryDate = entryDate;
            // The caller's list is stored by reference in place of the default empty list, so
            // later changes the caller makes to it show up here.
            this.scores = scores;
        }
        public AssessmentReport(int type, string name, List<string> entryDate, List<ChartUtil.Series> scoresTremor)
        {
            this.type = type;
            this.name = name;
            this.entryDate = entryDate;
            this.scoresTremor = scoresTremor;
        }
    }
}
