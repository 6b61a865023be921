/*
 * Inserts every row of a DataTable into MGZ_ZAMIEN as kod_prod and kod_prod_z pairs, using one
 * parameterized multi-row INSERT over the given connection.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
namespace elronex
{
    partial class Program
    {
        static void zams_ins(MySqlConnection sc,DataTable tbz)
        {
            // An empty table runs no command, so no INSERT without value tuples is built.
            if(tbz.Rows.Count>0)
            {
                string sql="INSERT INTO MGZ_ZAMIEN (kod_prod, kod_prod_z) VALUES ";
                MySqlCommand mysqlCommand=new MySqlCommand();
                for(int i=0;i<tbz.Rows.Count;i++)
                {
                    DataRow drc=tbz.Rows[i];
                    string kod=drc["kod_prod"].ToString();
                    string kodz=drc["kod_prod_z"].ToString();
                    // Each row gets numbered placeholders, e.g. row 0 adds "(@kod0, @kodz0), ".
                    sql+="(@kod"+i+", @kodz"+i+"), ";
                    mysqlCommand.Parameters.AddWithValue("@kod"+i,kod);
                    mysqlCommand.Parameters.AddWithValue("@kodz"+i,kodz);
                }
                // Drops the trailing ", " left after the last tuple.
                sql=sql.Substring(0,sql.Length-2);
                mysqlCommand.CommandText=sql;
                mysqlCommand.Connection=sc;
                try
                {
                    mysqlCommand.ExecuteNonQuery();
                }
                catch
                {
                    // Any exception is swallowed here, and the SQL text is passed to
                    // trace.zap_linia.
                    Console.Write("ERR");
                    trace.zap_linia(sql);
                }
            }
        }
    }
}
