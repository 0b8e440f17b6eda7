-- The tables that BrinoTix and BraviLin read, in T-SQL; the SQL Server stand-in loads this file
-- into each new database.

-- Users who sign in (the Pass database).
CREATE TABLE Usuarios (
    Login NVARCHAR(50) NOT NULL PRIMARY KEY,
    Password NVARCHAR(100) NOT NULL
);

-- The company of a system database.
CREATE TABLE Compania (
    RFC NVARCHAR(13) NOT NULL
);

-- The header table of each book.
CREATE TABLE Libros (
    Libro NVARCHAR(100) NOT NULL PRIMARY KEY,
    TablaEncabezado NVARCHAR(128) NOT NULL
);

-- Every CFDI downloaded from the SAT.
CREATE TABLE gMaestraSAT (
    NUM_DOC INT NOT NULL PRIMARY KEY,
    UUIDSAT NVARCHAR(50),
    XmlSAT NVARCHAR(MAX),
    CanceladoSAT BIT,
    IsValidSAT BIT,
    TipoComprobanteSAT NVARCHAR(20),
    OrigenSAT NVARCHAR(30),
    FechaFacturacionSAT DATETIME,
    FechaCambioEstatusSAT DATETIME
);

-- Header of the gMaestra book: the CFDI in the ERP.
CREATE TABLE gMaestraEnc (
    UUID NVARCHAR(50),
    FechaFacturacion DATETIME
);

-- Header of the payment complements book: the complement's operation.
CREATE TABLE ComplementosPagosPagoSATEnc (
    NUM_DOC INT NOT NULL PRIMARY KEY,
    OperacionIdSAT INT
);

-- Header of the related documents book: the invoices that a payment pays.
CREATE TABLE ComplementosPagosDoctoRelacionadoSATEnc (
    OperacionIdSAT INT,
    IdDocumentoSAT NVARCHAR(50)
);

INSERT INTO Libros (Libro, TablaEncabezado) VALUES ('gMaestra', 'gMaestraEnc');
INSERT INTO Libros (Libro, TablaEncabezado) VALUES ('ComplementosPagosPagoSAT', 'ComplementosPagosPagoSATEnc');
INSERT INTO Libros (Libro, TablaEncabezado) VALUES ('ComplementosPagosDoctoRelacionadoSAT', 'ComplementosPagosDoctoRelacionadoSATEnc');
