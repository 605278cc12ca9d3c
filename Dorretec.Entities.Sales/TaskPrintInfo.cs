/*
 * Holds a print task's id, creator, creation time, flags and orders, and works out how many orders
 * there are from the rows of the orders table.
 */
using System;
using System.Data;

namespace Dorretec.Entities.Sales
{
    public class TaskPrintInfo
    {
        public object Orders { get; set; }
        public int TaskId { get; set; }
        public int OrdersCount
        {
            get {
                if(Orders!=null)
                {
                    // Orders must hold a DataTable or this cast throws; a null Orders gives 0.
                    return ((DataTable)Orders).Rows.Count;
                }

                return 0;
             }
        }
        public int HasPrinted { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public bool IsPO { get; set; }
    }
}
