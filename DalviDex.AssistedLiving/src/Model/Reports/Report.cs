using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Model.Reports
{
    /**
     * Storage model object for report
     */
    public class Report : IdentifiableObject
    {

        /**
         * Is report submitted to server
         */
        public bool Submitted { get; set; }


        /**
         * DateTime for when the report was created
         */
        public DateTime Created { get; set; }

        /**
         * Path of the report's file, for reports uploaded as a file
         */
        public string Path { get; set; }

        /**
         * Name the uploaded file is given on the server
         */
        public string FileName { get; set; }

    }

    public class ReportCollection<T> : IdentifiableObjectCollection<T> where T : Report, new()
    {
    }
}
