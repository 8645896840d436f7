CREATE TABLE Fingerprint (Fingerprint_ID INTEGER PRIMARY KEY);
CREATE TABLE Minutiae (Fingerprint_ID INTEGER REFERENCES Fingerprint, Distance INTEGER, Angle INTEGER, Type INTEGER);
INSERT INTO Fingerprint VALUES (1);
INSERT INTO Minutiae VALUES
(1, 22, 0, 0),
(1, 30, 0, 1),
(1, 40, 0, 0),
(1, 40, 0, 0),
(1, 44, 0, 0),
(1, 52, 0, 1),
(1, 54, 0, 0),
(1, 56, 0, 0),
(1, 58, 0, 0),
(1, 59, 0, 0),
(1, 59, 0, 0);
INSERT INTO Fingerprint VALUES (2);
INSERT INTO Minutiae VALUES
(2, 13, 0, 1),
(2, 23, 0, 0),
(2, 28, 0, 1),
(2, 29, 0, 0),
(2, 34, 0, 1),
(2, 35, 0, 0),
(2, 36, 0, 0),
(2, 39, 0, 0),
(2, 40, 0, 0),
(2, 44, 0, 1),
(2, 59, 0, 0);
