using System.Runtime.CompilerServices;

// FormatConverter and the HeaderPointer members of TeachBoardFileReader are internal: the unit
// tests and TB3Class (TB_BlockManage saves blocks as MP3 through FormatConverter.WavetoMp3) use them.
[assembly: InternalsVisibleTo("TeachBoard.Tests")]
[assembly: InternalsVisibleTo("TB3_Class")]
