/*
 * Test step that reads a delimited text file and reports it to the framework run as a table.
 * Execute builds the table and returns a text summary. ImplementPerformStep calls Execute and then
 * reports the table unless the file was empty. The file's first line gives the header columns, and
 * each later line gives one data row.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.XPath;
using Agilent.Infiniium.AppFW.Remote;
using Agilent.N5467A.GeneratedAppCore;
using Agilent.N5467A.Basics;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using AgilentATE.Framework;
using TestStepLib.Steps;

namespace Agilent.N5467A.FwAdapter1.Steps
{
  [Obfuscation(Exclude = true)]
  public class UdaHtmlTableStep :
    TestStep,
    IUdaHtmlTableStep
  {
    /// <summary>
    /// Execute returns this to signal an empty file, and ImplementPerformStep compares against it
    /// to skip reporting.
    /// </summary>
    private const string EmptyFile = "Empty file";
    private string mSourceFullPath;
    private TableData mTable;

    public UdaHtmlTableStep()
    {
    }

    public UdaHtmlTableStep(IXPathNavigable xmlImplementation)
    {
      if (xmlImplementation == null)
      {
        throw new ArgumentException("While restoring a UdaHtmlTableStep, encountered a null xmlImplementation.");
      }

      Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
    }

    public string SourceFullPath
    {
      get
      {
        // Variables in the stored path are substituted on every read, so the path can follow
        // evaluator variables from run to run.
        return Api.Singletons.Evaluator.SubstituteVars(mSourceFullPath);
      }

      set
      {
        mSourceFullPath = value;
      }
    }

    public string ColumnDivider
    {
      get;
      set;
    }

    public override bool ImplementPerformStep()
    {
      string errMsg = Execute();
      // Any non-empty file is reported, including one that has only a header line.
      if (errMsg != EmptyFile)
      {
        FW.Run.ReportTable(mTable);
      }

      return true;
    }

    public string Execute()
    {
      // A new table is created on each call, so repeated runs don't pile up rows. This field is
      // what ImplementPerformStep reports.
      mTable = new TableData();
      List<string> lines = BasicFileUtils.ReadFileIntoList(SourceFullPath);
      if (lines.Count == 0)
      {
        return EmptyFile;
      }

      bool first = true;
      foreach (string line in lines)
      {
        // Splits on the whole divider string and keeps empty entries, so rows may differ in column
        // count and adjacent dividers give empty cells. For example, "a||b" with divider "|" gives
        // a, an empty cell, and b.
        string[] pieces = line.Split(new[] { ColumnDivider }, StringSplitOptions.None);
        if (first)
        {
          foreach (string piece in pieces)
          {
            mTable.HeaderRow.AddColumn(new TableData.Column(piece));
          }
        }
        else
        {
          TableData.Row row = new TableData.Row();
          foreach (string piece in pieces)
          {
            row.AddColumn(new TableData.Column(piece));
          }

          mTable.AddRow(row);
        }

        first = false;
      }

      // Makes each count plural only when it isn't 1, so 3 columns and 1 row give "3 columns, 1
      // data row".
      string columnsSuffix = mTable.HeaderRow.Columns.Length == 1 ? string.Empty : "s";
      string rowsSuffix = mTable.Rows.Length == 1 ? string.Empty : "s";

      string retVal = mTable.HeaderRow.Columns.Length + " column" + columnsSuffix + ", ";
      retVal += mTable.Rows.Length + " data row" + rowsSuffix;

      if (mTable.Rows.Length == 0)
      {
        retVal += "; table will not be displayed";
      }
      return retVal;
    }
  }
}
