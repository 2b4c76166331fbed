#!/bin/sh
# The example's external program: writes a short report into the file named by its first argument.
# It writes a part file and renames it, so the report appears whole: on Linux the step cannot tell
# whether another program still has the file open.
report="$1"
{
  echo "Report of the User Defined group"
  echo "Written by $0 on $(date)"
} > "$report.part"
mv "$report.part" "$report"
